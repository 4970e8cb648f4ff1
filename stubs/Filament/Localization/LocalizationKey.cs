// Stands in for Filament.Localization's LocalizationKey: an inspector field holding a Strings key.
using System;

namespace Filament.Localization
{
	[Serializable]
	public class LocalizationKey
	{
		public string value;
	}
}

// Stands in for Unity's UnityEngine.AddComponentMenu (editor menu only).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenuAttribute : Attribute
	{
		public readonly string componentMenu;

		public AddComponentMenuAttribute(string menuName)
		{
			componentMenu = menuName;
		}
	}
}

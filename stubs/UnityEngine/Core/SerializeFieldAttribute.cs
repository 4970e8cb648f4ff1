// Stands in for Unity's UnityEngine.SerializeField: marks a private field the stand-in serializes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeFieldAttribute : Attribute
	{
	}
}

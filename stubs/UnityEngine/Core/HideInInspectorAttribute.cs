// Stands in for Unity's UnityEngine.HideInInspector (editor only; the field stays serialized).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspectorAttribute : Attribute
	{
	}
}

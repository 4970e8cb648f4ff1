// Stands in for Unity's JsonUtility: public and [SerializeField] fields, nested [Serializable] classes, arrays and lists, enums by name or number.
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Missing keys leave the fields as they are.
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			Component component = objectToOverwrite as Component;
			Container container = (object)component != null ? new Container(component.gameObject) : Container.Detached(objectToOverwrite.GetType().Name);
			using (JsonDocument document = JsonFields.Parse(json))
			{
				JsonFields.ApplyFields(objectToOverwrite, document.RootElement, null, container);
			}
		}

		public static T FromJson<T>(string json)
		{
			object instance = SerializedFields.NewInstance(typeof(T));
			FromJsonOverwrite(json, instance);
			return (T)instance;
		}
	}
}

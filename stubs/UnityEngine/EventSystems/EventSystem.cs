// Stands in for Unity's UnityEngine.EventSystems.EventSystem: the terminal's mouse (click, type) and screen (look).
// What an animator keeps off the screen (Animator.Hide) is neither shown nor clickable.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class EventSystem
	{
		#region Mouse

		// Presses what is at the path: a Button's onClick, a Toggle, else the object's pointer handlers.
		public static bool Click(string path)
		{
			GameObject target = Find(path);
			if (target == null) return false;

			Button button = target.GetComponent<Button>();
			if (button != null && button.isActiveAndEnabled && button.interactable)
			{
				Execute(() => button.onClick.Invoke());
				return true;
			}

			Toggle toggle = target.GetComponent<Toggle>();
			if (toggle != null && toggle.isActiveAndEnabled && toggle.interactable)
			{
				Execute(() => toggle.isOn = toggle.group != null || !toggle.isOn);
				return true;
			}

			return Press(target);
		}

		// Sets the text of the InputField at the path.
		public static bool Type(string path, string text)
		{
			GameObject target = Find(path);
			if (target == null) return false;

			InputField field = target.GetComponent<InputField>();
			if (field == null || !field.isActiveAndEnabled || !field.interactable) return false;

			field.text = text;
			return true;
		}

		// The shown object at a path as look prints it: "name#n" is the n-th shown child of that name, "name" the first.
		private static GameObject Find(string path)
		{
			HashSet<GameObject> hidden = Animator.HiddenObjects();
			string[] parts = path.Split('/');
			GameObject current = GameObject.FindActive(parts[0]);
			for (int i = 1; i < parts.Length && (object)current != null; i++)
			{
				int mark = parts[i].LastIndexOf('#');
				int number = 1;
				string name = parts[i];
				if (mark > 0 && int.TryParse(parts[i].Substring(mark + 1), out number))
				{
					name = parts[i].Substring(0, mark);
				}
				GameObject next = null;
				foreach (Transform child in current.transform)
				{
					if (child.gameObject.name == name && IsShown(child.gameObject, hidden) && --number == 0)
					{
						next = child.gameObject;
						break;
					}
				}
				current = next;
			}
			return current;
		}

		// Every pointer handler on the object gets Enter, then Down, then Up, then Exit.
		private static bool Press(GameObject target)
		{
			IEventSystemHandler[] handlers = target.GetComponents<IEventSystemHandler>();
			PointerEventData data = new PointerEventData(target);
			bool pressed = false;

			foreach (IEventSystemHandler handler in handlers)
			{
				IPointerEnterHandler enter = handler as IPointerEnterHandler;
				if (enter != null && IsLive(handler)) { Execute(() => enter.OnPointerEnter(data)); pressed = true; }
			}
			foreach (IEventSystemHandler handler in handlers)
			{
				IPointerDownHandler down = handler as IPointerDownHandler;
				if (down != null && IsLive(handler)) { Execute(() => down.OnPointerDown(data)); pressed = true; }
			}
			foreach (IEventSystemHandler handler in handlers)
			{
				IPointerUpHandler up = handler as IPointerUpHandler;
				if (up != null && IsLive(handler)) { Execute(() => up.OnPointerUp(data)); pressed = true; }
			}
			foreach (IEventSystemHandler handler in handlers)
			{
				IPointerExitHandler exit = handler as IPointerExitHandler;
				if (exit != null && IsLive(handler)) { Execute(() => exit.OnPointerExit(data)); pressed = true; }
			}
			return pressed;
		}

		// As Unity's event system: an exception in a handler is logged and the others still run.
		private static void Execute(Action call)
		{
			try
			{
				call();
			}
			catch (Exception e)
			{
				Reflect.Report(e);
			}
		}

		private static bool IsShown(GameObject gameObject, HashSet<GameObject> hidden)
		{
			return gameObject.activeInHierarchy && !hidden.Contains(gameObject);
		}

		private static bool IsLive(IEventSystemHandler handler)
		{
			Behaviour behaviour = handler as Behaviour;
			if (behaviour != null) return behaviour.isActiveAndEnabled;
			Component component = handler as Component;
			return component != null && component.gameObject.activeInHierarchy;
		}

		#endregion

		#region Screen

		// One line per text, button, toggle, input field and object that takes pointer presses on the screen, in hierarchy
		// order, each starting with its path.
		public static string Look()
		{
			HashSet<GameObject> hidden = Animator.HiddenObjects();
			StringBuilder screen = new StringBuilder();
			foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
			{
				if (!canvas.isActiveAndEnabled || IsInsideCanvas(canvas.transform.parent)) continue;
				Look(canvas.gameObject, canvas.gameObject.name, screen, hidden);
			}
			return screen.ToString();
		}

		private static void Look(GameObject gameObject, string path, StringBuilder screen, HashSet<GameObject> hidden)
		{
			if (!IsShown(gameObject, hidden)) return;

			foreach (Component component in gameObject.GetComponents<Component>())
			{
				Text text = component as Text;
				InputField field = component as InputField;
				Button button = component as Button;
				Toggle toggle = component as Toggle;

				if (text != null && text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text))
				{
					screen.Append(path).Append(": \"").Append(OneLine(text.text)).Append("\"\n");
				}
				else if (field != null && field.isActiveAndEnabled && (field.interactable || !string.IsNullOrEmpty(field.text)))
				{
					screen.Append(path);
					if (!string.IsNullOrEmpty(field.text)) screen.Append(": \"").Append(OneLine(field.text)).Append('"');
					screen.Append(field.interactable ? " [input]\n" : "\n");
				}
				else if (button != null && button.isActiveAndEnabled && button.interactable)
				{
					screen.Append(path).Append(" [button]\n");
				}
				else if (toggle != null && toggle.isActiveAndEnabled && toggle.interactable)
				{
					screen.Append(path).Append(toggle.isOn ? " [toggle on]\n" : " [toggle off]\n");
				}
			}
			if (TakesPresses(gameObject))
			{
				screen.Append(path).Append(" [clickable]\n");
			}

			foreach (Transform child in gameObject.transform)
			{
				Look(child.gameObject, path + "/" + Name(child, hidden), screen, hidden);
			}
		}

		// An object without a button or toggle whose pointer handlers take a press.
		private static bool TakesPresses(GameObject gameObject)
		{
			if (gameObject.GetComponent<Selectable>() != null) return false;
			foreach (IEventSystemHandler handler in gameObject.GetComponents<IEventSystemHandler>())
			{
				if ((handler is IPointerDownHandler || handler is IPointerUpHandler) && IsLive(handler)) return true;
			}
			return false;
		}

		// The child's name, with "#n" when it is the n-th shown child of that name (n > 1).
		private static string Name(Transform child, HashSet<GameObject> hidden)
		{
			int number = 0;
			foreach (Transform sibling in child.parent)
			{
				if (sibling.gameObject.name == child.gameObject.name && IsShown(sibling.gameObject, hidden)) number++;
				if (ReferenceEquals(sibling, child)) break;
			}
			return number > 1 ? child.gameObject.name + "#" + number : child.gameObject.name;
		}

		private static bool IsInsideCanvas(Transform transform)
		{
			for (; transform != null; transform = transform.parent)
			{
				Canvas canvas = transform.GetComponent<Canvas>();
				if (canvas != null && canvas.isActiveAndEnabled) return true;
			}
			return false;
		}

		private static string OneLine(string text)
		{
			return text.Replace("\r", "").Replace("\n", "\\n");
		}

		#endregion
	}
}

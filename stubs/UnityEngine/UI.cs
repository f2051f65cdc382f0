// Stand-in for Unity's UI (Image, Text, Button, RectTransformUtility) and EventSystems; there is no layout, so the host says when the pointer is over UI.
using UnityEngine.UI;

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// Where the ray through a screen point meets the rect's plane; a null camera is a screen-space overlay.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			var ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000), Vector3.forward);
			var n = rect.forward;
			float dn = Vector3.Dot(ray.direction, n);
			worldPoint = Vector3.zero;
			if (Mathf.Abs(dn) < 1e-6f)
				return false;
			worldPoint = ray.GetPoint(Vector3.Dot(rect.position - ray.origin, n) / dn);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		float fill = 1;
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
	}
}

namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler { void OnDrop(PointerEventData eventData); }

	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public class EventSystem
	{
		public static EventSystem current { get; } = new EventSystem();
		public bool PointerOverGameObject { get; set; }
		public bool IsPointerOverGameObject() => PointerOverGameObject;
	}
}

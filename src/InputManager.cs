using UnityEngine;
using UnityEngine.EventSystems;

public static class InputManager {

    /// <summary>
    /// True while the screen is held outside the UI and no skill is being dragged.
    /// </summary>
    public static bool GetTouchPosition(out Vector3 pos) {
        pos = Input.mousePosition;
        return Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject() && !SkillManager.Instance.IsDragging;
    }
}

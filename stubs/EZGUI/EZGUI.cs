// Stand-in for the EZ GUI controls. Nothing is drawn: the host taps a control through Tap() (its `click NAME`),
// and pointer input reaches UIManager's listeners as input that hit no control.
using System;
using UnityEngine;

public interface IUIObject {
	string name { get; }
	GameObject gameObject { get; }
}

public delegate void EZValueChangedDelegate(IUIObject obj);

public abstract class AutoSpriteControlBase : MonoBehaviour, IUIObject {
	protected EZValueChangedDelegate changeDelegate;

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }

	public abstract void Tap();
}

public class UIButton : AutoSpriteControlBase {
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public CONTROL_STATE controlState;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	public void SetControlState(CONTROL_STATE s) { controlState = s; }

	public override void Tap() {
		if (controlState == CONTROL_STATE.DISABLED) {
			Debug.Log("UIButton " + name + " is disabled");
			return;
		}
		if (changeDelegate != null)
			changeDelegate(this);
		if (scriptWithMethodToInvoke != null && methodToInvoke != "")
			Engine.Call(scriptWithMethodToInvoke, methodToInvoke, null);
	}
}

public class UIStateToggleBtn : AutoSpriteControlBase {
	public string[] states = new string[0];
	public int curStateIndex;

	public int StateNum { get { return curStateIndex; } }
	public string StateName { get { return states[curStateIndex]; } }

	public void SetToggleState(int s) { curStateIndex = s; }

	public void SetToggleState(string s) {
		int i = Array.IndexOf(states, s);
		if (i >= 0)
			curStateIndex = i;
	}

	public override void Tap() {
		curStateIndex = (curStateIndex + 1) % states.Length;
		if (changeDelegate != null)
			changeDelegate(this);
	}
}

// The list's items are its GameObject's direct children, in order.
public class UIScrollList : MonoBehaviour {
	public Vector2 viewableArea;

	public int Count { get { return transform.childCount; } }

	public Transform GetItem(int i) { return transform.GetChild(i); }

	/// <summary>
	/// Selecting, scrolling to and repositioning items do nothing in this stub, whereas the EZ GUI
	/// list selects the item, scrolls it into view and lays its items out.
	/// </summary>
	public void SetSelectedItem(int i) { }

	public void ScrollToItem(int i, float time, EZAnimation.EASING_TYPE easing) { }

	public void RepositionItems() { }
}

public class SpriteText : MonoBehaviour {
	public string Text = "";
}

public class UIProgressBar : MonoBehaviour {
	public float Value;
}

public class EZAnimation {
	public enum EASING_TYPE { Linear, Spring, BackIn, BackOut, CubicIn, CubicOut, CubicInOut }
}

public struct POINTER_INFO {
	public Vector3 devicePos;
	public Ray ray;
	public IUIObject targetObj;
}

public delegate void PointerInfoDelegate(POINTER_INFO ptr);

public class UIManager : MonoBehaviour {
	static UIManager current;
	PointerInfoDelegate listeners;

	public static UIManager instance {
		get {
			if (current == null)
				current = new GameObject("UIManager").AddComponent<UIManager>();
			return current;
		}
	}

	void Awake() { current = this; }

	public void AddMouseTouchPtrListener(PointerInfoDelegate del) { listeners += del; }

	void Update() {
		if (listeners != null && (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)))
			listeners(new POINTER_INFO { devicePos = Input.mousePosition, ray = new Ray(Input.mousePosition, Vector3.forward) });
	}
}

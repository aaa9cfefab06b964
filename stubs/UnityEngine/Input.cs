// Stand-in for Unity's Input (touches and keys) and the phone itself (Device): the host and tests feed
// input for the next frame, and EngineLoop.FrameEnded moves it on.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Ended = 3, Canceled = 4 }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        internal Vector2 m_Position;
        internal TouchPhase m_Phase;

        public Vector2 position => m_Position;
        public TouchPhase phase => m_Phase;
    }

    // A tap is one finger that touches down in one frame (Began) and lifts in the next (Ended).
    // Touch events wait in a queue, one per frame, so a tap right after another begins a frame later.
    public static class Input
    {
        static readonly Queue<Touch> touches = new Queue<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        static Input()
        {
            EngineLoop.FrameEnded += EndFrame;
            EngineLoop.Resetting += () => { touches.Clear(); keysDown.Clear(); };
        }

        internal static void AddTap(Vector2 position)
        {
            touches.Enqueue(new Touch { m_Position = position, m_Phase = TouchPhase.Began });
            touches.Enqueue(new Touch { m_Position = position, m_Phase = TouchPhase.Ended });
        }

        internal static void AddKey(KeyCode key) { keysDown.Add(key); }

        static void EndFrame()
        {
            if (touches.Count > 0) touches.Dequeue();
            keysDown.Clear();
        }

        public static int touchCount => touches.Count > 0 ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touches.Count == 0) throw new System.ArgumentException("Index out of bounds.");
            return touches.Peek();
        }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    // The phone's input, for the next frame.
    public static class Device
    {
        // A touch on the screen at pixel (x, y) that hits no UI: the UI selection is cleared, as the
        // EventSystem does when a press lands outside the selected object.
        public static void Tap(float x, float y)
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
            Input.AddTap(new Vector2(x, y));
        }

        public static void Key(KeyCode key) { Input.AddKey(key); }

        // A finger drags the list that the object is or lies in up by dy pixels (down when negative).
        // False when the object is inactive or lies in no list.
        public static bool Drag(GameObject go, float dy)
        {
            ScrollRect list = go == null ? null : go.GetComponentInParent<ScrollRect>();
            if (list == null) return false;
            list.Drag(dy);
            return true;
        }

        // The keyboard types the text into the input field on screen (replacing what it held), then Done ends
        // the edit: onEndEdit gets the text. False when no input field is on screen.
        public static bool Type(string text)
        {
            var field = Object.FindObjectOfType<InputField>();
            if (field == null) return false;
            field.text = text;
            Execute(() => field.onEndEdit.Invoke(field.text));
            return true;
        }

        // The app goes to the background (Home, or closed from the task list): it loses focus, then pauses.
        public static void Leave()
        {
            EngineLoop.SendAll("OnApplicationFocus", false);
            EngineLoop.SendAll("OnApplicationPause", true);
        }

        // The app comes back: it resumes, then has focus.
        public static void Resume()
        {
            EngineLoop.SendAll("OnApplicationPause", false);
            EngineLoop.SendAll("OnApplicationFocus", true);
        }

        // The app in the background for the given seconds: no frames run, and the seconds pass on the
        // machine's clock, which the game reads as DateTime.Now (so this takes that long), and on realtimeSinceStartup.
        public static void Background(float seconds)
        {
            Leave();
            System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(seconds));
            Time.Away(seconds);
            Resume();
        }

        // A press and release on a UI object, as the EventSystem delivers it: the selection moves to
        // the pressed Selectable (or is cleared), IPointerDownHandler then IPointerClickHandler run on
        // the nearest object up the hierarchy that has one (Button.onClick, Toggle flip).
        // False when the object is inactive or nothing there handles the press.
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            EventSystem es = EventSystem.current;
            var data = new PointerEventData(es);
            if (es != null && es.currentSelectedGameObject != Handler<Selectable>(go)) es.SetSelectedGameObject(null);
            GameObject down = Handler<IPointerDownHandler>(go);
            GameObject click = Handler<IPointerClickHandler>(go);
            foreach (var h in Handlers<IPointerDownHandler>(down)) Execute(() => h.OnPointerDown(data));
            if ((down ?? click) == click)
                foreach (var h in Handlers<IPointerClickHandler>(click)) Execute(() => h.OnPointerClick(data));
            return down != null || click != null;
        }

        // as ExecuteEvents.Execute: a handler's exception is logged and the press goes on
        static void Execute(System.Action handler)
        {
            try { handler(); }
            catch (System.Exception ex) { Debug.LogException(ex); }
        }

        // handlers on enabled components only
        static List<T> Handlers<T>(GameObject go)
        {
            var list = new List<T>();
            if (go == null) return list;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) list.Add(h);
            return list;
        }

        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }
}

// Stand-in for the Unity engine, which is not rebuilt here: only the members that the code calls.
using System;

namespace UnityEngine
{
    public class Object
    {
    }

    public class MonoBehaviour : Object
    {
    }

    public class GameObject : Object
    {
        public GameObject(string name)
        {
        }

        // Creates the component and sends it Awake, as the engine does.
        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            T component = new T();
            typeof(T).GetMethod("Awake", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action calls;

        public void AddListener(Action call)
        {
            calls += call;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }

    public class UnityEvent<T0>
    {
        private Action<T0> calls;

        public void AddListener(Action<T0> call)
        {
            calls += call;
        }

        public void Invoke(T0 arg0)
        {
            calls?.Invoke(arg0);
        }
    }
}

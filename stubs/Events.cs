// Stand-in for the engine's UnityAction and UnityEvent. Persistent listeners stand for calls wired
// in a scene or prefab (method by name, copied by Instantiate); runtime listeners come from
// AddListener. Invoke runs persistent listeners first, then runtime ones in the order added.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal sealed class PersistentCall
        {
            internal Object target;
            internal MethodInfo method;
            internal object[] args;
        }

        internal readonly List<PersistentCall> persistent = new List<PersistentCall>();
        readonly List<UnityAction> runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) { runtime.Add(call); }

        // A method without parameters (any access) on the target.
        public void AddPersistentListener(Object target, string methodName)
        {
            AddPersistent(target, methodName, null);
        }

        // A method with one parameter, called with the given argument.
        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            AddPersistent(target, methodName, new object[] { argument });
        }

        void AddPersistent(Object target, string methodName, object[] args)
        {
            if (ReferenceEquals(target, null)) throw new ArgumentNullException("target");
            MethodInfo m = Reflect.FindMethod(target.GetType(), methodName, args == null ? 0 : 1);
            if (m == null)
                throw new ArgumentException("No method " + methodName + " with " + (args == null ? "no" : "one") +
                    " parameter on " + target.GetType().Name);
            persistent.Add(new PersistentCall { target = target, method = m, args = args });
        }

        public void Invoke()
        {
            foreach (PersistentCall p in persistent.ToArray())
            {
                if (p.target == null) continue;  // destroyed target
                try
                {
                    p.method.Invoke(p.target, p.args);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            foreach (UnityAction a in runtime.ToArray()) a();
        }

        internal void CopyPersistentFrom(UnityEvent src, Cloner cloner)
        {
            if (src == null) return;
            foreach (PersistentCall p in src.persistent)
                persistent.Add(new PersistentCall { target = cloner.Remap(p.target), method = p.method, args = p.args });
        }
    }
}

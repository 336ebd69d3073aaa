/*
 * Manages a stack of input modes in two forms. InputModeManager keeps functions that set a mode up
 * and return an IDisposable to tear it down, running them immediately so only the top is live.
 * InputModeManagerV2 keeps IQualeniaInputMode objects and returns deferred animations that change
 * the stack and sequence each mode's Deactivate, OnExit, OnEnter and Activate animations;
 * InputModeBehaviour queues those on its AnimController. InputModes builds modes from actions,
 * GameObjects or animations, and SimpleInputMode stores the four animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using com.belvaro;
using qualenia.Functional;

namespace qualenia.cardsystem
{
    public class InputModeBehaviour : MonoBehaviour
    {
        public QualeniaAnimController AnimController;

        private InputModeManagerV2 mInputModeManager = new InputModeManagerV2();

        public InputModeManagerV2 InputModeManager { get {  return mInputModeManager; } }

        /// <summary>
        /// Each wrapper hands the manager's transition animation to AnimController.Add, which must
        /// be assigned.
        /// </summary>
        public void ReplaceTop(IQualeniaInputMode m)
        {
            
            this.AnimController.Add(InputModeManager.ReplaceTop(m));
        }

        public void Push(IQualeniaInputMode m)
        {
            this.AnimController.Add(InputModeManager.Push(m));
        }

        public void Pop()
        {
            this.AnimController.Add(InputModeManager.Pop());
        }

        public void Reset(IQualeniaInputMode m)
        {
                this.AnimController.Add(InputModeManager.Reset(m));
        }
    }

    public class InputModeManager
    {
        class InputMode
        {
            /// <summary>
            /// Run on every activation, including re-activation after the mode above it is popped.
            /// </summary>
            public Func<IDisposable> mainFn;
            /// <summary>
            /// Null while the mode is covered by another or after disposal.
            /// </summary>
            public IDisposable disposable;
            public string name;
        }

        Stack<InputMode> mInputModeStack = new Stack<InputMode>();

        /// <summary>
        /// Nulls the disposable after disposing so a second call does nothing; an empty stack is a
        /// no-op.
        /// </summary>
        void disposeTop()
        {
            if (mInputModeStack.Count > 0)
            {
                var top = mInputModeStack.Peek();
                if (top.disposable != null)
                {
                    top.disposable.Dispose();
                    top.disposable = null;
                }
            }
        }

        public void Push(Func<IDisposable> m, string mname = null)
        {
            // The old top is torn down before m runs, so its setup never overlaps the new mode.
            disposeTop();
            mInputModeStack.Push(new InputMode { mainFn = m, disposable = m(), name = mname });
        }

        /// <summary>
        /// Throws InvalidOperationException on an empty stack. The exposed mode is rebuilt by
        /// calling its mainFn again, not by reusing the disposed object.
        /// </summary>
        public void Pop()
        {
            disposeTop();
            mInputModeStack.Pop();
            if (mInputModeStack.Count > 0)
            {
                var top = mInputModeStack.Peek();
                top.disposable = top.mainFn();
            }
        }

        public string PeekName()
        {
            return mInputModeStack.Peek().name;
        }

        /// <summary>
        /// Tears down and rebuilds the top with its own function; throws on an empty stack.
        /// </summary>
        public void Refresh()
        {
            Refresh(mInputModeStack.Peek().mainFn);
        }

        public void Refresh(Func<IDisposable> m)
        {
            disposeTop();
            var top = mInputModeStack.Peek();
            top.mainFn = m;
            top.disposable = m();
        }

        /// <summary>
        /// Example with A, B, C and C on top: C is disposed and B rebuilt, B disposed and A
        /// rebuilt, A disposed, then m runs. Each intermediate mode is briefly re-activated.
        /// </summary>
        public void Reset(Func<IDisposable> m, string mname)
        {
            while (mInputModeStack.Count > 0)
            {
                Pop();
            }
            Push(m, mname);
        }
    }

    public class InputModeManagerV2
    {
        Stack<IQualeniaInputMode> mInputModeStack = new Stack<IQualeniaInputMode>  ();

        QualeniaLog mLogger = QualeniaLogger.GetLog("InputModeManagerV2" );

        /// <summary>
        /// None on an empty stack, so callers never Peek an empty stack through this property.
        /// </summary>
        public Option <IQualeniaInputMode> TopInputMode
        {
            get {
                return mInputModeStack.Count == 0 ? Option<IQualeniaInputMode>.None : mInputModeStack.Peek().Some<IQualeniaInputMode>();
            }
        }

        public IQualeniaAnim Push ( IQualeniaInputMode newtop)
        {
            // Logged at call time, before the deferred push, so it shows the old stack.
            LogStack("Pushing");
            // The stack changes inside the Defer callback, so prev is whatever is on top when that
            // callback runs, not at call time.
            return Animations.Defer (() => {
            var prev = this.TopInputMode;
            this.mInputModeStack.Push(newtop);
            // Order: previous top Deactivate, new top OnEnter, then Activate; prev keeps its place
            // below and gets no OnExit.
            return Animations.Sequential (  
                                          prev.Match  (m => m.Deactivate () , () => Animations.Empty )
                                          ,newtop.OnEnter () //fires on enter. 
                , newtop.Activate(),
                Animations.Action( () => LogStack("Pushed"))
                                      );
                                  });
        }

        void LogStack (string desc)
        {
            // Stack enumeration runs top first, so pushing B onto A logs "Pushed [B,A]".
            mLogger.Log(string.Format ("{0} [{1}]", 
                desc,
                string.Join (",", mInputModeStack.Select (m => m.Name).ToArray ())));
        }
        
        /// <summary>
        /// Order: old top Deactivate and OnExit, then the exposed mode Activate without a new
        /// OnEnter. Throws InvalidOperationException if the stack is empty when the callback runs.
        /// </summary>
        public IQualeniaAnim Pop ()
        {
            LogStack("Popping");
            return Animations.Defer (() =>
                                     {
                var top = this.TopInputMode;
                this.mInputModeStack.Pop();
                var newtop = this.TopInputMode;
                                         return Animations.DebugLog( Animations.Sequential(top.Match (t => t.Deactivate (), () => Animations.Empty  ),//cur.deactivate
                                          top.Match (t => t.OnExit () , () => Animations.Empty ),//cur.onExit
                                          newtop.Match (t => t.Activate (), () => Animations.Empty )//newtop.activate
                                               , Animations.Action( () => LogStack("Popped"))
                            ) , "InputManagerPop" );
                        });
        }

        public IQualeniaAnim ReplaceTop ( IQualeniaInputMode newtop )
        {
            return Animations.Defer (() => {
                var prev = this.TopInputMode;
                // An empty stack is allowed: nothing is popped and prev is None.
                if (this.mInputModeStack.Count > 0) this.mInputModeStack.Pop();
                this.mInputModeStack.Push(newtop);
                return Animations.Sequential (  
                                              prev.Match  (m => m.Deactivate () , () => Animations.Empty )
                                              ,prev.Match (m => m.OnExit () , () => Animations.Empty )
                                              ,newtop.OnEnter ()
                                              ,newtop.Activate()
                                          );
            });
        }

        /// <summary>
        /// Pops lazily while being enumerated, giving Deactivate then OnExit for each mode from top
        /// to bottom before the new mode is pushed.
        /// </summary>
        IEnumerable<IQualeniaAnim> PopToTop (IQualeniaInputMode newtop)
        {
            while (mInputModeStack.Count > 0)
            {
                var mode = mInputModeStack.Pop ();
                yield return mode.Deactivate ();
                yield return mode.OnExit();
                
            }
            yield return Push(newtop );
            yield return Animations.Action(() => LogStack("Resetted") );
        }
        
        public IQualeniaAnim Reset (IQualeniaInputMode newtop)
        {
            LogStack("Reset");
            return Animations.Defer (() => Animations.Sequential(this.PopToTop(newtop)));


        }
    }

    public static class InputModes
    {
        /// <summary>
        /// onActivate is called unconditionally; activation runs it and then enables toActivate,
        /// while deactivation disables them before onDeactivate, mirroring the order. Null enter or
        /// exit become Animations.Empty.
        /// </summary>
        public static IQualeniaInputMode Create ( string name, 
                                            Action onActivate,
                                            UnityEngine.GameObject[] toActivate =null ,
                                            Action onDeactivate = null     ,
                                            IQualeniaAnim onEnter =null ,
                                            IQualeniaAnim onExit = null
            )
        {
            return new SimpleInputMode(name, 
                Animations.Action(
                    () => {
                        onActivate();
                        if (toActivate != null)
                        {
                            UnityEngine.Debug.Log("Activating " + string.Join(",", toActivate.Select(o=>o.name).ToArray()));
                            foreach (var v in toActivate) v.SetActive(true);
                        }
                    }
                        )
                , Animations.Action (()=> { 
                if (toActivate != null)
                {
                    UnityEngine.Debug.Log("Deactivating " + string.Join(",", toActivate.Select(o=>o.name).ToArray()));
                    foreach (var v in toActivate) v.SetActive(false);
                }
                if (onDeactivate != null) onDeactivate ();})
                       ,onEnter == null ? Animations.Empty : onEnter ,
                    onExit == null ? Animations.Empty : onExit
                                      );
        }

        public static IQualeniaInputMode Create( string name, Action onActivate, Action onDeactivate, IQualeniaAnim onEnter = null , IQualeniaAnim onExit = null)
        {
            return new SimpleInputMode (name, Animations.Action (onActivate), Animations.Action (onDeactivate),
                                       onEnter == null ? Animations.Empty : onEnter ,
                                      onExit == null ? Animations.Empty : onExit
                                      );
        }

        public static IQualeniaInputMode Create( string name, IQualeniaAnim onActivate, IQualeniaAnim onDeactive,
            IQualeniaAnim onEnter, IQualeniaAnim onExit)
        {
            return new SimpleInputMode(name, onActivate, onDeactive, onEnter, onExit);
        }

        /// <summary>
        /// Example: Sequence(a, b) is named "a-b", activates and enters a then b, and deactivates
        /// and exits b then a.
        /// </summary>
        public static IQualeniaInputMode Sequence(params IQualeniaInputMode[] ims)
        {
            string name = string.Join ("-", ims.Select (m=>m.Name).ToArray ());
            return new SimpleInputMode (name, 
                                       Animations.Sequential (ims.Select (m =>m.Activate ())),
                                       Animations.Sequential (ims.Reverse ().Select (m =>m.Deactivate ())),
                                     Animations.Sequential (ims.Select (m =>m.OnEnter ())),
                                       Animations.Sequential (ims.Reverse ().Select (m =>m.OnExit ()))
                                       );
        }

        /// <summary>
        /// Wraps a QualeniaInputMode component, named after its GameObject: activation calls
        /// m.Activate and then m.Apply on each card cs.EachCard passes; there is no enter or exit
        /// animation.
        /// </summary>
        public static IQualeniaAnim Push(this InputModeManagerV2 manager, QualeniaInputMode m, QualeniaCardSystem cs)
        {
            return manager.Push(Create(m.gameObject.name,
                Animations.Action(() => {
                    m.Activate();
                    cs.EachCard(x => m.Apply(x));
                }),
                Animations.Action(() => m.Deactivate()),
                Animations.Empty,
                Animations.Empty));
        }

    }

    /// <summary>
    /// Holds the four animations given at construction; each accessor returns the same stored
    /// object on every call, so the same instances are reused whenever the mode is entered again.
    /// </summary>
    class SimpleInputMode : IQualeniaInputMode
    {
        IQualeniaAnim mOnActivate;
        IQualeniaAnim mOnDeactive;
        IQualeniaAnim mOnEnter;
        IQualeniaAnim mOnExit;
        string mName;

        public SimpleInputMode(string name, IQualeniaAnim mOnActivate, IQualeniaAnim mOnDeactive, IQualeniaAnim mOnEnter, IQualeniaAnim mOnExit)
        {
            mName = name;
            this.mOnActivate = mOnActivate;
            this.mOnDeactive = mOnDeactive;
            this.mOnEnter = mOnEnter;
            this.mOnExit = mOnExit;
        }

        public string Name { get { return mName; } }

        public IQualeniaAnim OnEnter()
        {
            return mOnEnter;
        }

        public IQualeniaAnim Activate()
        {
            return mOnActivate;
        }

        public IQualeniaAnim Deactivate()
        {
            return mOnDeactive;
        }

        public IQualeniaAnim OnExit()
        {
            return mOnExit;
        }
    }
}

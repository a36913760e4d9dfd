/*
 * Opens UI views from prefabs in one asset bundle and keeps each open view until it is closed.
 * OpenAsync instantiates a prefab, creates its controller by type name, and fills the
 * [GameBinding] fields. It registers the controller's [Event] methods with EventManager and
 * records them under the view's new GUID, so that CloseView can unbind exactly those delegates.
 * Show, Hide and CloseView find a view by GUID. Update and Click act only on views whose root is
 * active. Initialize must run first, since it creates the bundle handle and the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Knight.Core;
using UnityEngine;

namespace Game.Core
{
    /// <summary>
    /// Opens views from the prefabs of the UI bundle, binds them to their controllers and drives them.
    /// </summary>
    public class ViewManager : TSingleton<ViewManager>
    {
        private const BindingFlags kMemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private AssetBundle mUIBundle;
        private List<View> mViews;
        private Dict<string, List<(int, Action<EventArg>)>> mViewEvents;

        private ViewManager()
        {
        }

        public IEnumerable<View> ShownViews
        {
            // Returns a copied list, so a controller that opens or closes views during Update or
            // Click does not change the collection being iterated. The test uses the root's own
            // active flag.
            get { return mViews.Where(rView => rView.gameObject.activeSelf).ToList(); }
        }

        public void Initialize()
        {
            mUIBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/game/ui/views.ab");
            mViews = new List<View>();
            mViewEvents = new Dict<string, List<(int, Action<EventArg>)>>();
        }

        /// <summary>
        /// A prefab whose root is inactive opens hidden.
        /// </summary>
        public async Task<View> OpenAsync(string rViewName, View.State rViewState)
        {
            GameObject rViewGo = UnityEngine.Object.Instantiate(mUIBundle.LoadAsset<GameObject>(rViewName));
            View rView = rViewGo.GetComponent<View>();
            rView.GUID = Guid.NewGuid().ToString();
            rView.ViewName = rViewName;
            // The controller's type is resolved from the name stored on the prefab. The true flag
            // lets a non-public parameterless constructor be used.
            rView.Controller = (ViewController)Activator.CreateInstance(Type.GetType(rView.ControllerName), true);
            rView.Controller.View = rView;

            BindFields(rView.Controller, rViewGo);
            // The true flag includes behaviours on inactive children, so views that open hidden
            // are bound too.
            foreach (var rBehaviour in rViewGo.GetComponentsInChildren<MonoBehaviour>(true))
            {
                BindFields(rBehaviour, rViewGo);
            }

            var rEvents = new List<(int, Action<EventArg>)>();
            foreach (var rMethod in rView.Controller.GetType().GetMethods(kMemberFlags))
            {
                var rEventAttr = rMethod.GetCustomAttribute<EventAttribute>();
                if (rEventAttr != null)
                {
                    // Every [Event] method must match Action<EventArg>: one EventArg parameter and
                    // no return value. Otherwise CreateDelegate throws and the open fails.
                    var rHandler = (Action<EventArg>)rMethod.CreateDelegate(typeof(Action<EventArg>), rView.Controller);
                    TSingleton<EventManager>.Instance.Binding(rEventAttr.EventID, rHandler);
                    rEvents.Add((rEventAttr.EventID, rHandler));
                }
            }
            // Handlers are bound before Initialize runs, so events sent during the controller's
            // initialization already reach it.
            mViewEvents.Add(rView.GUID, rEvents);
            mViews.Add(rView);

            await rView.Controller.Initialize();
            // Show is called only for a prefab whose root is active. A view that opens hidden gets
            // Show when Show(GUID) is called later.
            if (rViewGo.activeSelf)
            {
                rView.Controller.Show();
            }
            return rView;
        }

        /// <summary>
        /// Fire-and-forget form of OpenAsync. A failure is logged, not thrown, and the callback
        /// runs only when the open succeeds.
        /// </summary>
        public async void Open(string rViewName, View.State rViewState, Action<View> rOpenCompleted = null)
        {
            try
            {
                View rView = await OpenAsync(rViewName, rViewState);
                UtilTool.SafeExecute(rOpenCompleted, rView);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void Show(string rGUID)
        {
            View rView = GetView(rGUID);
            if (rView != null)
            {
                rView.gameObject.SetActive(true);
                rView.Controller.Show();
            }
        }

        public void Hide(string rGUID)
        {
            View rView = GetView(rGUID);
            if (rView != null)
            {
                rView.gameObject.SetActive(false);
                rView.Controller.Hide();
            }
        }

        public void CloseView(string rGUID, Action rCloseCompleted = null)
        {
            View rView = GetView(rGUID);
            if (rView != null)
            {
                // Unbinds the same delegate instances that OpenAsync bound, so handlers that other
                // views registered for the same ids stay in place.
                foreach (var (nEventID, rHandler) in mViewEvents[rGUID])
                {
                    TSingleton<EventManager>.Instance.Unbinding(nEventID, rHandler);
                }
                mViewEvents.Remove(rGUID);
                mViews.Remove(rView);
                UtilTool.SafeDestroy(rView.gameObject);
            }
            // The callback runs even when no view has this GUID.
            UtilTool.SafeExecute(rCloseCompleted);
        }

        public void Update()
        {
            foreach (var rView in ShownViews)
            {
                rView.Controller.Update();
            }
        }

        /// <summary>
        /// A button click: calls the [DataBinding] handler of that name on the newest shown view of that name,
        /// with the item index for a list item's handler. False when no such view or handler shows.
        /// </summary>
        public bool Click(string rViewName, string rHandlerName, int nIndex = -1)
        {
            // Views are appended as they open, so the last match is the most recently opened shown
            // view of that name.
            View rView = ShownViews.LastOrDefault(rShown => rShown.ViewName == rViewName);
            MethodInfo rMethod = null;
            // Walks from the controller's type up through its base types. DeclaredOnly lets
            // private handlers declared in a base type be found, and the most derived type that
            // declares the name wins.
            for (Type rType = rView?.Controller.GetType(); rMethod == null && rType != null; rType = rType.BaseType)
            {
                rMethod = rType.GetMethod(rHandlerName, kMemberFlags | BindingFlags.DeclaredOnly);
            }
            if (rMethod == null || rMethod.GetCustomAttribute<DataBindingAttribute>() == null)
            {
                return false;
            }
            var rEventArg = new EventArg();
            // A two-parameter handler is a list item's handler and gets (index, arg); any other
            // gets (arg) alone. For example, "click V OnItem 2" passes 2 and a new, empty
            // EventArg.
            rMethod.Invoke(rView.Controller, rMethod.GetParameters().Length == 2 ? new object[] { nIndex, rEventArg } : new object[] { rEventArg });
            return true;
        }

        private View GetView(string rGUID)
        {
            return mViews.Find(rView => rView.GUID == rGUID);
        }

        /// <summary>
        /// A ViewModel field gets a fresh instance from its parameterless constructor. Any other
        /// marked field gets the component of its own type on the first transform named as in the
        /// attribute. That search covers the root itself and inactive children, and when nothing
        /// matches the field is set to null.
        /// </summary>
        private static void BindFields(object rTarget, GameObject rViewGo)
        {
            foreach (var rField in rTarget.GetType().GetFields(kMemberFlags))
            {
                var rBinding = rField.GetCustomAttribute<GameBindingAttribute>();
                if (rBinding == null)
                {
                    continue;
                }
                if (typeof(ViewModel).IsAssignableFrom(rField.FieldType))
                {
                    rField.SetValue(rTarget, Activator.CreateInstance(rField.FieldType));
                }
                else
                {
                    var rChild = rViewGo.GetComponentsInChildren<Transform>(true).FirstOrDefault(rTransform => rTransform.name == rBinding.Name);
                    rField.SetValue(rTarget, rChild?.gameObject.GetComponent(rField.FieldType));
                }
            }
        }
    }
}

using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Game.Core
{
    /// <summary>
    /// Sits on a view prefab's root and names the controller that drives it.
    /// </summary>
    public class View : MonoBehaviour
    {
        public enum State
        {
            Fixing,
            Popup
        }

        public string ControllerName;

        public string GUID;
        public string ViewName;
        public ViewController Controller;
    }

    public class ViewController
    {
        public View View;

        /// <summary>
        /// The view's GUID.
        /// </summary>
        public string GUID
        {
            get { return View.GUID; }
        }

        internal Task Initialize() { return OnInitialize(); }
        internal void Show() { OnShow(); }
        internal void Hide() { OnHide(); }
        internal void Update() { OnUpdate(); }

        protected virtual Task OnInitialize()
        {
            return Task.CompletedTask;
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        protected virtual void OnUpdate()
        {
        }
    }

    public class ViewModel
    {
        /// <summary>
        /// Tells the widgets bound to the property that its value changed; no widget is bound without the
        /// renderer, so there is nothing to tell.
        /// </summary>
        protected void PropChanged(string rPropName)
        {
        }
    }

    /// <summary>
    /// On a controller or view behaviour field: a ViewModel field gets a new instance, a component field that
    /// component of the view's child of the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GameBindingAttribute : Attribute
    {
        public string Name;

        public GameBindingAttribute(string rName)
        {
            Name = rName;
        }
    }

    public class AnimCurve : MonoBehaviour
    {
        public AnimationCurve Curve;
    }
}

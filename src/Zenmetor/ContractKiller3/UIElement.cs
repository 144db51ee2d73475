/*
 * Base component for UI elements made by UIElementManager and arranged in a parent-child tree. The
 * factory methods create an instance, record where it came from, mark it activated and send
 * OnActivate. Remove undoes this in reverse: it removes children first, destroys temporary
 * components, detaches from the parent, sends OnDeactivate and returns the element to the manager.
 * The GameObject is active only while the element is activated and not hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UIElement : MonoBehaviour
    {
        bool _isActivated;
        bool _hidden;

        Transform _transform;

        /// <summary>
        /// Children owned by this element; each one is removed along with it.
        /// </summary>
        List<UIElement> _childs = new List<UIElement>(0);
        /// <summary>
        /// Components that are destroyed when this element is removed.
        /// </summary>
        List<Component> _tempComponents = new List<Component>();

        static public UIElementManager manager
        {
            get
            {
                return UIElementManager.instance;
            }
        }

        UIElement parent
        {
            get;
            set;
        }

        public string prefabPath
        {
            get;
            private set;
        }

        public GameObject prefab
        {
            get;
            private set;
        }
        
        public virtual bool IsCached()
        {
            return true;
        }

        public void DisableCaching()
        {
            prefabPath = null;
        }

        /// <summary>
        /// These hooks are reached through SendMessage, which calls a method of that name on every
        /// component of the GameObject; DontRequireReceiver keeps the call silent when no component
        /// has one.
        /// </summary>
        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        public bool isActivated
        {
            get
            {
                return _isActivated;
            }

            private set
            {
                _isActivated = value;
                RefreshActivity();
            }
        }

        public bool hidden
        {
            get
            {
                return _hidden;
            }

            set
            {
                _hidden = value;
                RefreshActivity();
            }
        }

        /// <summary>
        /// Subclasses can override this to add conditions; RefreshActivity applies the result
        /// whenever isActivated or hidden is set.
        /// </summary>
        protected virtual bool IsActive()
        {
            return isActivated && !hidden;
        }

        protected void RefreshActivity()
        {
            this.gameObject.SetActive(IsActive());
        }

        static public T Create<T>() where T : UIElement
        {
            // Uses the short type name, such as Foo for Zenmetor.ContractKiller3.Foo, while the
            // parameterless AttachElement uses the full name with namespace.
            return Create<T>(typeof(T).Name);
        }

        static public T Create<T>(string elementPrefab) where T : UIElement
        {
            T r = manager.CreateElement<T>(elementPrefab);
            r.prefabPath = elementPrefab;
            r.parent = null;
            // Activation is set before OnActivate is sent, so the GameObject is already active,
            // unless hidden, when the hook runs.
            r.isActivated = true;
            r.gameObject.SendMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
            return r;
        }
        
        static public T CreateNGUI<T>(string elementPrefab, Transform parentTr) where T : UIElement
        {
            T r = manager.CreateElement<T>(elementPrefab);
            r.prefabPath = elementPrefab;
            r.parent = null;
            r.isActivated = true;
            r.gameObject.SendMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
            // Reparenting happens after OnActivate, so the hook still sees the element where the
            // manager left it.
            r.gameObject.PlaceUnderAndApplyLayer(parentTr);            
            return r;
        }
        
        static public T CreateNGUI<T>(GameObject elementPrefab, Transform parentTr) where T : UIElement
        {
            T r = manager.CreateElement<T>(elementPrefab);
            // This overload records the prefab object and leaves prefabPath unset.
            r.prefab = elementPrefab;
            r.parent = null;
            r.isActivated = true;
            r.gameObject.SendMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
            r.gameObject.PlaceUnderAndApplyLayer(parentTr);            
            return r;
        }

        public virtual void Remove()
        {
            // somewhy we destroyed while quiting by android back button.
            if (manager == null)
            {
                return;
            }

            foreach (UIElement element in _childs)
            {
                // The child's parent is cleared first so that its Remove does not call
                // DetachElement on this element, which would change _childs inside this loop.
                element.parent = null;
                element.Remove();
            }
            _childs.Clear();

            while (_tempComponents.Count != 0)
            {
                // Entries can already be destroyed elsewhere; those are only dropped from the
                // list.
                if (_tempComponents[0] != null)
                {
                    Destroy(_tempComponents[0]);
                }
                _tempComponents.RemoveAt(0);
            }

            if (parent != null)
            {
                parent.DetachElement(this);
            }

            if (isActivated)
            {
                // OnDeactivate is sent before isActivated turns false, while the element still
                // counts as activated.
                gameObject.SendMessage("OnDeactivate", SendMessageOptions.DontRequireReceiver);
                isActivated = false;
            }

            UIElementManager m = UIElement.manager;

            // it will be null, if app is restared e.g. when language is changed
            if (m != null)
            {
                m.RemoveElement(this);
            }
        }

        public void AttachElement(UIElement element)
        {
            if (element.parent != null)
            {
                // An element belongs to at most one child list. It leaves its old parent first, so
                // re-attaching to the same parent removes and re-adds it without a duplicate.
                element.parent.DetachElement(element);
            }
            _childs.Add(element);
            element.parent = this;
        }

        public T AttachElement<T>(string prefabPath, Transform parent) where T : UIElement
        {
            T r = AttachElement<T>(prefabPath);
            r.cachedTransform.parent = parent;
            r.cachedTransform.Reset();
            return r;
        }

        public T AttachElement<T>(string prefabPath) where T : UIElement
        {
            T r = Create<T>(prefabPath);
            AttachElement(r);
            return r;
        }

		public T AttachElement<T>() where T : UIElement
        {
			return AttachElement<T>(typeof(T).ToString());
		}

        public T AttachElement<T>(Transform parent) where T : UIElement
        {
            return AttachElement<T>(typeof(T).ToString(), parent);
        }

        /// <summary>
        /// returns component of the attached prefab instance
        /// </summary>
        public T AttachPrefab<T>(string prefabPath, Transform parent) where T : Component
        {
            // GetComponent returns null if the created element has no component of type T.
            UIElement element = this.AttachElement<UIElement>(prefabPath, parent);
            return element.GetComponent<T>();
        }

        public void DetachElement(UIElement element)
        {
            _childs.Remove(element);
            element.parent = null;
        }

        public T AddTempComponent<T>() where T : Component
        {
            T component = gameObject.AddComponent<T>();
            // Registered components are destroyed by Remove; RegisterTempComponent also accepts
            // components added by other code.
            RegisterTempComponent(component);
            return component;
        }

        public void RegisterTempComponent(Component component)
        {
            _tempComponents.Add(component);
        }

        public Transform cachedTransform
        {
            get
            {
                // The transform is fetched on first use and kept afterwards.
                if (_transform == null)
                {
                    _transform = transform;
                }
                return _transform;
            }
        }
    }
}

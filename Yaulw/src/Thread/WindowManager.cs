using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Yaulw.Thread
{
    
    using DelegateCollection = Yaulw.Other.DelegateCollection;

    /// <summary>
    /// WindowType is a data structure to hold information
    /// about a specific window type. It includes parameters
    /// like type and key.
    /// 窗体类型是用于保持一个特定的窗体类型的数据结构.它包括参数，如类型和键。
    /// </summary>
    public class WindowType
    {
        /// <summary>
        /// type
        /// </summary>
        public Type T;
        /// <summary>
        /// key
        /// </summary>
        public Enum Key;
        /// <summary>
        /// is singleton
        /// </summary>
        public bool IsSingleton;
        /// <summary>
        /// is performance
        /// loaded
        /// </summary>
        public bool IsPerformanceLoaded;

        /// <summary>
        /// initializes with the supplied values.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="Key"></param>
        /// <param name="IsSingleton"></param>
        /// <param name="IsPerformanceLoaded"></param>
        public WindowType(Type t, Enum Key, bool IsSingleton, bool IsPerformanceLoaded)
        {
            T = t;
            this.Key = Key;
            this.IsSingleton = IsSingleton;
            this.IsPerformanceLoaded = IsPerformanceLoaded;
        }
    }

    /// <summary>
    /// WindowAttributes is a data structure to hold
    /// information about a specific window like
    /// Height, Width, Title, Top, Left.
    /// WindowAttributes是一个数据结构来保存的信息，特定窗口一样的高度、宽度、标题，开始，离开。
    /// </summary>
    public class WindowAttributes
    {
        /// <summary>
        /// h wnd owner
        /// </summary>
        public IntPtr hWndOwner;
        /// <summary>
        /// height
        /// </summary>
        public uint Height;
        /// <summary>
        /// width
        /// </summary>
        public uint Width;
        /// <summary>
        /// top
        /// </summary>
        public int Top;
        /// <summary>
        /// left
        /// </summary>
        public int Left;
        /// <summary>
        /// title
        /// </summary>
        public string Title;

        /// <summary>
        /// Initializes with the supplied values.
        /// </summary>
        /// <param name="hWndOwner"></param>
        /// <param name="Height"></param>
        /// <param name="Width"></param>
        /// <param name="Top"></param>
        /// <param name="Left"></param>
        /// <param name="Title"></param>
        public WindowAttributes(IntPtr hWndOwner, uint Height, uint Width, int Top, int Left, string Title)
        {
            this.hWndOwner = hWndOwner;
            this.Height = Height;
            this.Width = Width;
            this.Top = Top;
            this.Left = Left;
            this.Title = Title;
        }

        /// <summary>
        /// Initializes with the supplied values.
        /// </summary>
        /// <param name="hWndOwner"></param>
        /// <param name="Top"></param>
        /// <param name="Left"></param>
        public WindowAttributes(IntPtr hWndOwner, int Top, int Left)
        {
            this.hWndOwner = hWndOwner;
            this.Height = 0;
            this.Width = 0;
            this.Top = Top;
            this.Left = Left;
            this.Title = string.Empty;
        }

        /// <summary>
        /// Initializes with the supplied parameter.
        /// </summary>
        /// <param name="hWndOwner"></param>
        public WindowAttributes(IntPtr hWndOwner)
        {
            this.hWndOwner = hWndOwner;
            this.Height = 0;
            this.Width = 0;
            this.Top = Int32.MinValue;
            this.Left = Int32.MinValue;
            this.Title = string.Empty;
        }
    }

    /// <summary>
    /// WindowManager is a subclass for a windows to managed.
    /// It mainly deals with perfomance loading it.
    /// 窗体管理器是一个子类，一个Windows管理。
    /// 它主要涉及perfomance加载它。
    /// </summary>
    public abstract class WindowManager : IDisposable
    {
        /// <summary>
        /// dispatcher
        /// </summary>
        private Dispatcher m_Dispatcher;
        /// <summary>
        /// windowTypes
        /// </summary>
        private WindowType[] m_WindowTypes;

        /// <summary>
        /// Keys are matched by Key.ToString(), not by reference, so two WindowType objects whose
        /// Key has the same name count as one type.
        /// </summary>
        private Dictionary<WindowType, List<Object>> m_WindowsToManage = new Dictionary<WindowType, List<Object>>();

        /// <summary>
        /// Initializes the windowTypes parameter as a collection of objects
        /// that will be performance loaded and will also keep a reference 
        /// to the provided dispatcher and windowTypes.
        /// 初始化窗口类型参数作为对象的集合，
        /// 将加载perfomance，还将保留调度员和窗口类型的引用。
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="windowTypes"></param>
        /// <param name="PerformanceLoad"></param>
        public WindowManager(Dispatcher dispatcher, WindowType[] windowTypes, bool PerformanceLoad)
        {
            // Both are assigned before validation, so the checks below run on stored values; an
            // exception still leaves nothing usable since the constructor fails.
            this.Dispatcher = dispatcher;
            this.WindowTypes = windowTypes;

            if (this.Dispatcher == null)
                throw new ArgumentException("dispatcher can't be null");
            if (windowTypes == null || windowTypes.Length < 1)
                throw new ArgumentException("windowTypes can't be null or empty");

            foreach (WindowType window in windowTypes)
            {
                AddWindowTypeToManage(window);
                // Preloading happens only when both the manager-wide flag and the type's own flag
                // are set; it runs on the calling thread, not through Dispatcher.
                if (PerformanceLoad && window.IsPerformanceLoaded)
                {
                    object o = CreateInstance(window);
                    AddObject(window, o);
                }
            }
        }

        /// <summary>
        /// Gets and privately sets the dispatcher.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return this.m_Dispatcher; }
            private set { this.m_Dispatcher = value; }
        }

        /// <summary>
        /// Gets and privately sets the WindowTypes.
        /// </summary>
        public WindowType[] WindowTypes
        {
            get { return this.m_WindowTypes; }
            private set { this.m_WindowTypes = value; }
        }

        /// <summary>
        /// Displays the windowKey<br/>
        /// 显示windowKey
        /// </summary>
        /// <param name="windowKey"></param>
        /// <param name="attributes"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public abstract object ShowWindow(Enum windowKey, WindowAttributes attributes, object tag);

        /// <summary>
        /// Displays the window as a dialog<br/>
        /// 显示窗口作为一个对话框
        /// </summary>
        /// <param name="windowKey"></param>
        /// <param name="attributes"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public abstract object ShowDialog(Enum windowKey, WindowAttributes attributes, object tag);

        /// <summary>
        /// Hides the window associated with the windowKey<br/>
        /// 隐藏与windowKey相关联的窗口
        /// </summary>
        /// <param name="windowKey"></param>
        /// <returns></returns>
        public abstract bool HideWindow(Enum windowKey);

        /// <summary>
        /// Closes the window associated with the windowKey<br/>
        /// 关闭窗口相关联的windowKey
        /// </summary>
        /// <param name="windowKey"></param>
        /// <returns></returns>
        public abstract bool CloseWindow(Enum windowKey);

        /// <summary>
        /// RunAction want to run an action on all windows of the type<br/>
        /// associated with the key.RunAction takes a parameter as well,<br/>
        /// so that you can restrict the call to be based on the parameter.<br/>
        /// If all windows type need this action to performed no matter what<br/>
        /// then pass null. If you want the action to only to a particular<br/>
        /// window based on the action, pass on such thing.<br/>
        /// <br/>
        /// 运行动作想要运行的所有窗口类型的行动相关联的键。动作也需要一个参数，
        /// 因此，您可以限制调用的参数的基础上。
        /// <br/>
        /// 如果所有的窗口类型需要执行这个动作，这是通过无效
        /// 如果你希望动作只是根据行动特定窗口，通过这样的事情。
        /// </summary>
        /// <param name="windowKey"></param>
        /// <param name="action">
        /// Func{T, TResult} must point to a function
        /// that takes a single parameter (key) and 
        /// returns a boolean
        /// <br />返回类型必须指向函数
        /// 这需要一个单一的参数（键）和
        /// 返回一个决定
        /// </param>
        /// <returns></returns>
        public abstract bool RunAction(Enum windowKey, DelegateCollection.Bool_Param1_Window_Func action);

        /// <summary>
        /// Needs to dispose everything associated with this class and sub classes.
        /// 需要处理所有与类和子类的相关
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// 通过window的类型管理实例对象，一个类型可以对应多个实例对象
        /// </summary>
        /// <param name="window">the WindowType object</param>
        /// <returns></returns>
        protected object CreateInstance(WindowType window)
        {
            object o = null;
            if (window != null)
                o = Activator.CreateInstance(window.T);
            return o;
        }

        /// <summary>
        /// Returns null when the key is not managed, because CreateInstance(WindowType) returns
        /// null for a null type.
        /// </summary>
        protected object CreateInstance(Enum windowKey)
        {
            return CreateInstance(GetType(windowKey));
        }

        protected List<Object> GetObjects(Enum windowKey)
        {
            foreach (WindowType window in this.m_WindowsToManage.Keys)
            {
                // Lookup is a linear scan comparing enum names, so keys from different enum types
                // with the same member name collide.
                if (window.Key.ToString() == windowKey.ToString())
                    return this.m_WindowsToManage[window];
            }
            return null;
        }

        protected List<Object> GetObjects(WindowType window)
        {
            foreach (WindowType w in this.m_WindowsToManage.Keys)
            {
                if (w.Key.ToString() == window.Key.ToString())
                    return this.m_WindowsToManage[w];
            }
            return null;
        }

        protected WindowType GetType(Enum windowKey)
        {
            foreach (WindowType window in this.m_WindowsToManage.Keys)
            {
                if (window.Key.ToString() == windowKey.ToString())
                    return window;
            }
            return null;
        }

        protected bool AddObject(WindowType window, object o)
        {
            // AddWindowTypeToManage registers an unknown type first, so this overload never fails
            // for a non-null window type.
            if (AddWindowTypeToManage(window))
            {
                List<object> objs = GetObjects(window);
                // A singleton type accepts only its first instance; later adds return false and
                // the caller keeps ownership of the rejected object.
                if (objs.Count == 0)
                {
                    objs.Add(o);
                    return true;
                }
                else if (objs.Count > 0 && window.IsSingleton == false)
                {
                    objs.Add(o);
                    return true;
                }
            }
            return false;
        }

        protected bool AddObject(Enum windowKey, object o)
        {
            // Unlike the WindowType overload, an unregistered key is not added and returns false.
            WindowType type = GetType(windowKey);
            if (type != null)
            {
                List<Object> objs = GetObjects(windowKey);
                if (objs.Count == 0)
                {
                    objs.Add(o);
                    return true;
                }
                else if (objs.Count > 0 && type.IsSingleton == false)
                {
                    objs.Add(o);
                    return true;
                }
            }
            return false;
        }

        protected bool DeleteObject(WindowType window)
        {
            List<Object> objs = GetObjects(window);
            if (objs != null && objs.Count > 0)
            {
                // Removes the most recently added instance (LIFO), disposing it first when it
                // implements IDisposable.
                Int32 i = objs.Count - 1;
                if (objs[i] is IDisposable)
                    ((IDisposable)objs[i]).Dispose();
                objs.RemoveAt(i);
                return true;
            }
            return false;
        }

        protected bool DeleteObject(Enum windowKey)
        {
            List<Object> objs = GetObjects(windowKey);
            if (objs != null && objs.Count > 0)
            {
                int i = objs.Count - 1;
                if (objs[i] is IDisposable)
                    ((IDisposable)objs[i]).Dispose();
                objs.RemoveAt(i);
                return true;
            }
            return false;
        }

        protected void ClearAllObjects()
        {
            // Each list is drained before the map is cleared; DeleteObject does not modify the key
            // collection, so enumerating Keys here is valid.
            foreach (WindowType win in this.m_WindowsToManage.Keys)
                while (DeleteObject(win)) ;
            this.m_WindowsToManage.Clear();
        }

        protected bool AddWindowTypeToManage(WindowType window)
        {
            if (window != null && !IsWindowTypeManaged(window))
                this.m_WindowsToManage[window] = new List<Object>();
            // Returns true also when the type was already managed; false only for a null window.
            return IsWindowTypeManaged(window);
        }

        protected bool IsWindowTypeManaged(WindowType window)
        {
            if (window != null)
            {
                foreach (WindowType w in this.m_WindowsToManage.Keys)
                {
                    if (w.Key.ToString() == window.Key.ToString())
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the managed list; null means the key is not
        /// managed, an empty array means no instances.
        /// </summary>
        public object[] GetAllWindowObjectsForWindow(Enum windowKey)
        {
            List<Object> o = GetObjects(windowKey);
            if (o != null)
                return o.ToArray();

            return null;
        }

        #region 委托函数
        public delegate bool ActionDelegate(Enum windowKey, DelegateCollection.Bool_Param1_Window_Func action);

        public delegate bool HideCloseDelegate(Enum windowKey);

        public delegate object ShowDelegate(Enum windowKey, WindowAttributes attributes, object tag);
        #endregion
    }
}

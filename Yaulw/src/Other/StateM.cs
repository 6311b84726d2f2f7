using System;
using System.Collections.Generic;

using System.Collections.Specialized;

using System.Xml.Serialization;


using Yaulw.Tools;

namespace Yaulw.Other
{
    /// <summary>
    /// State Machine Class
    /// 
    /// Main Type of State Storing.. is a string
    /// Then secondary is an object, which can be anything you want..
    /// No double keys is allowed, i.e. if you store value with a certain key for string-value-dictionary., then that key won't be allowed for secondary object-value-dictionary.
    /// </summary>
    public class StateM : IDisposable
    {
        // if you provide an enum type, then that enum is used to ensure the states match to that enum
        private Type _StateKeys = null;

        /// <summary>
        /// Do we have any states?
        /// </summary>
        public bool HasStates { get { return ((_sdCurrentState.Count >= 1) || (_sdCurrentStateObj.Count >= 1)); } }


        // main state keeper for type string, i.e. serializable
        private StringDictionary _sdCurrentState = new StringDictionary();

        // secondary state keeper for type object, i.e. anything goes..
        Dictionary<string, object> _sdCurrentStateObj = new Dictionary<string,object>();

        private bool _disposed = false;

        private object _lock = new object();
        
        /// <summary>
        /// Optional
        /// </summary>
        /// <param name="Enum_StateKeys"></param>
        public StateM(Type Enum_StateKeys)
        {
            // A null type throws NullReferenceException here, not ArgumentException.
            if (Enum_StateKeys.IsEnum)
            {
                _StateKeys = Enum_StateKeys;
            }
            else
                throw new ArgumentException("StateKeys must be an Enum");
        }

        /// <summary>
        /// The finalizer passes false, so stored objects, which may be finalized already, are not
        /// touched on the finalizer thread.
        /// </summary>
        ~StateM()
        {
            Dispose(false);
        }


        /// <summary>
        /// Get State Value Generic - No checking for enum values takes place
        /// 
        /// 1) If the generic Type is of a type that can safely convert to and from a string, we use the string interface
        /// 2) Else e.g. object - if object cast fails, no value is returned
        /// 
        /// Examples:
        /// float f = GetStateValue<float>("TEST_FLOAT", 2.69f); // will return a trimmed float to string representation and back..
        /// int i = GetStateValue<int>("TEST_INT", 2);           // will return a trimmed int to string representation and back..
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stateKey"></param>
        /// <param name="DefaultValue"></param>
        /// <returns></returns>
        public T GetStateValue<T>(Enum stateKey, T DefaultValue)
        {
            // The private helpers lock the same object again; Monitor is reentrant, so this
            // nesting is allowed.
            lock (_lock)
            {
                // A missing key, a stored empty string or a stored null all give DefaultValue.
                // Which store is read depends on T, so a value must be read with the same kind of
                // type it was stored with.
                T ret = DefaultValue;

                // if string then it is MORE complicated...!
                if (ObjTool.IsOfTypeConvertibleToString<T>(DefaultValue))
                {
                    // if we can come store this type as a string, we are okee also..
                    string sValue = string.Empty;

                    // if success, convert to type T
                    if (GetStateValue(stateKey, out sValue) && !string.IsNullOrEmpty(sValue))
                        ret = ObjTool.ConvertStringToObj<T>(sValue);
                }
                else
                {
                    // dont lookup any types but simply cast to whatever the hell we have..SHOULD WORK CLIENT SIDE...
                    // NOTE: will just fail as there is no way of storing these values properly, client side..? noway
                    object oValue = null;
                    // A stored object that is not a T throws InvalidCastException, which is not
                    // caught.
                    if (GetStateValue(stateKey, out oValue))
                    {
                        if (oValue != null)
                            ret = (T)(oValue);
                    }

                }

                return ret;
            }
        }

        /// <summary>
        /// Returns true if the state was set successfully...
        /// </summary>
        /// <param name="stateKey"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public bool SetStateValue<T>(Enum stateKey, T Value)
        {
            lock (_lock)
            {
                bool bStateSet = false;

                // if string then it is MORE complicated...!
                if (ObjTool.IsOfTypeConvertibleToString<T>(Value))
                {
                    // if we can come store this type as a string, we are okee also..
                    string sValue = ObjTool.ConvertObjToString<T>(Value);

                    bStateSet = SetStateValue(stateKey, sValue);
                }
                else
                {
                    // else if not type of type string - but can be stored in object, do so!
                    // dont lookup any types but simply store whatever you are provided...SHOULD WORK CLIENT SIDE...
                    // NOTE: will simply fail a lot though...no support for this case..Except for true static or globally accepted structures..
                    bStateSet = SetStateValue(stateKey, (object)Value);
                }

                // True when the value was stored.
                return bStateSet;
            }
        }

        private bool GetStateValue(Enum stateKey, out string Value)
        {
            lock (_lock)
            {
                Value = string.Empty;

                // Keys are enum member names, so members with the same name from different enum
                // types share one entry. StringDictionary lowercases keys, so "Open" and "OPEN"
                // collide in this store but not in the object store.
                if (_sdCurrentState.ContainsKey(stateKey.ToString()))
                {
                    Value = _sdCurrentState[stateKey.ToString()];

                    return true;
                }

                return false;
            }
        }

        private bool GetStateValue(Enum stateKey, out object o)
        {
            lock (_lock)
            {
                o = null;

                if (_sdCurrentStateObj.ContainsKey(stateKey.ToString()))
                {
                    o = _sdCurrentStateObj[stateKey.ToString()];

                    return true;
                }

                return false;
            }
        }

        private bool SetStateValue(Enum stateKey, string Value)
        {
            lock (_lock)
            {
                try
                {
                    // Overwrites any earlier value for the key. After Dispose the dictionary is
                    // null, so the exception is caught and false is returned.
                    _sdCurrentState[stateKey.ToString()] = Value;

                    // success
                    return true;
                }catch(Exception){}

                // didnt succeed
                return false;
            }
        }

        private bool SetStateValue(Enum stateKey, object o)
        {
            lock (_lock)
            {
                try
                {
                    _sdCurrentStateObj[stateKey.ToString()] = o;

                    // success
                    return true;
                }
                catch (Exception) { }

                // didnt succeed
                return false;
            }
        }

        

        #region IDisposable Members

        public void Dispose()
        {
            // run dispose implementation and gargbage collect
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes repeated calls do nothing. Only with disposing true are stored
        /// IDisposable values disposed; other values are just dropped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // Cleanup from secondary store.
                    foreach (KeyValuePair<string, object> kvp in _sdCurrentStateObj)
                    {
                        object o = kvp.Value;
                        if (o is IDisposable)
                            ((IDisposable)o).Dispose();
                    }

                    // Clearing.
                    _sdCurrentStateObj.Clear();
                }

                // set refers = null
                _sdCurrentState = null;
                // After this, HasStates and every get throw NullReferenceException, while sets
                // return false.
                _sdCurrentStateObj = null;

                _disposed = true;

            }
        }
        #endregion
    }

}

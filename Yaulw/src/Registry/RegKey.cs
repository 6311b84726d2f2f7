/*
 * Wraps one registry key so values can be read, written and deleted through it: the key is opened
 * when the object is built and closed on Dispose. The private constructor builds the path and
 * chooses between a read-only open and a create-for-write. It stores the result in _RegKey, which
 * every instance method then uses. Instance methods catch their own exceptions and log them to
 * debug output, returning a default, null or false instead. Failures inside the constructor are
 * not caught. The static GetKey, SetKey and DeleteKey helpers each create a temporary instance in
 * a using block, make one call and dispose it.
 */
using System;
using Microsoft.Win32;
using Yaulw.Tools;


namespace Yaulw.Registry
{
    /// <summary>
    /// 注册表操作工具类(封装了对注册中主键的常用操作)。
    /// </summary>
    public class RegKey : IDisposable
    {
        /// <summary>
        /// 注册表的主键
        /// </summary>
        RegistryKey _RegKey;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="Key"></param>
        public RegKey(string Key, bool bReadOnly = true)
            : this(HKEYRoot.CurrentUser, KeySub.Software, Key, bReadOnly)
        {
        }

        #region 释放资源实现代码

        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose, or the finalizer after an explicit
        /// Dispose, does nothing further.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// The public constructor routes here with CurrentUser and Software, so new RegKey("MyApp")
        /// opens CurrentUser\Software\MyApp. Static helpers that take an HKEYRoot pass
        /// KeySub.Custom instead.
        /// </summary>
        private RegKey(HKEYRoot root, KeySub sub, string Key, bool bReadOnly)
        {
            string sKey = string.Empty;
            // With Custom the path is used exactly as given. Otherwise the enum member's name
            // becomes the first segment, so sub = Software and Key = "A\B" give "Software\A\B".
            if (sub == KeySub.Custom)
                sKey = Key;
            else
                sKey = sub + @"\" + Key;

            // Write mode asks for ReadWriteSubTree so that SetValue and DeleteValue are permitted
            // on the key that is returned.
            RegistryKeyPermissionCheck permissionCheck = RegistryKeyPermissionCheck.ReadSubTree;
            if (!bReadOnly)
                permissionCheck = RegistryKeyPermissionCheck.ReadWriteSubTree;

            // Read-only mode uses OpenSubKey, which yields null for an absent key; _RegKey stays
            // null and reads return their defaults. Write mode uses CreateSubKey, which opens the
            // key or creates it. A root value that matches no case also leaves _RegKey null.
            switch (root)
            {
                case HKEYRoot.ClassesRoot:
                    // Unlike the other two roots, this read-only branch calls the one-argument
                    // OpenSubKey, which opens the key without write access.
                    if (bReadOnly)
                        _RegKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(sKey);
                    else
                        _RegKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(sKey, permissionCheck);
                    break;
                case HKEYRoot.CurrentUser:
                    if (bReadOnly)
                        _RegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKey, permissionCheck);
                    else
                        _RegKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sKey, permissionCheck);
                    break;
                case HKEYRoot.LocalMachine:
                    if (bReadOnly)
                        _RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sKey, permissionCheck);
                    else
                        _RegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(sKey, permissionCheck);
                    break;
            }
        }


        /// <summary>
        /// 终结器
        /// </summary>
        ~RegKey()
        {
            // The key is not closed from the finalizer thread; the RegistryKey releases its own
            // handle there.
            Dispose(false);
        }

        /// <summary>
        /// 读取指定KeySub下的SubKey注册表项。
        /// 读取不成功返回DefaultValue。
        /// </summary>
        /// <typeparam name="T">待读取的值数据类型</typeparam>
        /// <param name="strKeyValue">注册表的主键名</param>
        /// <param name="DefaultValue">读取失败后的默认返回值</param>
        /// <returns></returns>
        public T GetVal<T>(string strKeyValue, T DefaultValue)
        {
            // DefaultValue remains the result when the key or value is missing, when the value
            // fails the emptiness check, or when any step below throws.
            T value = DefaultValue;
            try
            {
                if (_RegKey != null)
                {
                    Object RegObj = _RegKey.GetValue(strKeyValue);
                    string val = string.Empty;
                    if (ObjTool.IsNotNullAndNotEmpty(RegObj))
                    {
                        //read in registry-objects(not exactly accurately)
                        if (RegObj is object[])
                        {
                            string temp = string.Empty;
                            // A multi-string value comes back as string[], which matches object[]
                            // through array covariance. Its lines are joined with no separator, so
                            // {"ab","cd"} becomes "abcd" before conversion.
                            string[] _reg = (RegObj as string[]);

                            foreach (string element in _reg)
                                temp += element;

                            val = temp;
                        }
                        else
                        { val = RegObj.ToString(); }

                        // Every value kind passes through text: a DWord written by SetVal as 5 is
                        // read back as "5" and then converted to T. If that conversion throws, the
                        // assignment never happens and DefaultValue is returned.
                        value = val.ConvertStringToObj<T>();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error only reaches debug output; the caller sees nothing but the fallback
                // value.
                System.Diagnostics.Debug.WriteLine(ex.Message); 
            }

            return value;
        }
        /// <summary>
        /// 读取指定KeySub下的SubKey注册表项的字节值。
        /// 读取不成功返回null。
        /// </summary>
        /// <param name="strKeyValue">注册表的主键名</param>
        /// <returns></returns>
        public Byte[] GetVal(string strKeyValue)
        {
            Byte[] Value = null;
            try
            {
                // A binary value, as the byte-array SetVal writes it, is returned as stored.
                Value = (_RegKey != null) ? _RegKey.GetValue(strKeyValue) as Byte[] : null;
                if (Value != null)
                    return Value;

                // Other values are read as text, each character mapped to one byte by parsing it
                // as a decimal digit, so "120" yields {1,2,0}.
                string temp = GetVal<string>(strKeyValue, string.Empty);

                // A missing or empty value leaves Value null.
                if (!string.IsNullOrEmpty(temp))
                {
                    Byte[] arr = new Byte[temp.Length];
                    for (int i = 0; i < arr.Length; i++)
                    {
                        string str = System.Convert.ToString(temp[i]);
                        // Byte.Parse throws for any character that is not a decimal digit, as in
                        // "1a". Because Value is assigned only after the loop finishes, the catch
                        // then returns null rather than a partial array.
                        arr[i] = Byte.Parse(str);
                    }
                    Value = arr;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }

            return Value;
        }

        /// <summary>
        /// 为指定KeySub下的SubKey键赋值
        /// </summary>
        /// <typeparam name="T">待读取的值数据类型</typeparam>
        /// <param name="strKeyValue">注册表的主键名</param>
        /// <param name="Value">赋的值</param>
        /// <returns>赋值是否成功</returns>
        public bool SetVal<T>(string strKeyValue, T Value)
        {
            bool bResult = false;
            try
            {
                if (_RegKey != null)
                {
                    // The runtime type picks the stored kind: int becomes DWord and long becomes
                    // QWord. Anything else, such as bool or string, is stored as String from its
                    // text form.
                    if (Value is int)
                    {
                        _RegKey.SetValue(strKeyValue, Value, RegistryValueKind.DWord);
                    }
                    else if (Value is long)
                    {
                        _RegKey.SetValue(strKeyValue, Value, RegistryValueKind.QWord);
                    }
                    else
                    {
                        _RegKey.SetValue(strKeyValue, Value, RegistryValueKind.String);
                    }
                    // True only means SetValue did not throw. An instance made with the default
                    // bReadOnly = true gets false, because writing to a key opened for reading
                    // throws. A null Value also throws and gives false.
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }

            return bResult;
        }
        /// <summary>
        /// 为指定KeySub下的SubKey键赋值
        /// </summary>
        /// <param name="strKeyValue">注册表的主键名</param>
        /// <param name="ByteValue">赋的值</param>
        /// <returns>赋值是否成功</returns>
        public bool SetVal(string strKeyValue, Byte[] ByteValue)
        {
            try
            {
                // There is no null check here; a null _RegKey or a null ByteValue makes the call
                // throw, and the catch returns false.
                _RegKey.SetValue(strKeyValue, ByteValue, RegistryValueKind.Binary);
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 删除指定KeySub下的SubKey键值
        /// </summary>
        /// <param name="strKeyValue">注册表的主键名</param>
        /// <returns>删除是否成功</returns>
        public bool DeleteKey(string strKeyValue)
        {
            try
            {
                if (_RegKey != null)
                {
                    // Passing false means a missing name raises no exception, so true comes back
                    // whether or not the value existed. Only a named value is removed, never a
                    // subkey.
                    _RegKey.DeleteValue(strKeyValue, false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            return false;
        }

        #endregion
        
        #region 相关静态方法

        /// <summary>
        /// 读取指定键值
        /// </summary>
        /// <typeparam name="T">返回值类型，可以是自定义类型（string/int/long/byte[]）</typeparam>
        /// <param name="SubKey">注册表子键</param>
        /// <param name="KeyValue">键值名</param>
        /// <param name="DefaultValue">读取失败后的返回值</param>
        /// <returns>读取到的键值</returns>
        public static T GetKey<T>(string SubKey, string KeyValue, T DefaultValue)
        {
            // This default(T) is always replaced by GetVal's result, whose own fallback is
            // DefaultValue.
            T value = default(T);
            // Reads open CurrentUser\Software\SubKey read-only, so a missing key yields
            // DefaultValue without creating anything.
            using (RegKey rkey = new RegKey(HKEYRoot.CurrentUser, KeySub.Software, SubKey, true) )
            {
                value = rkey.GetVal<T>(KeyValue,DefaultValue);
            }
            return value;
        }


        /// <summary>
        /// 读取指定字节类型键值
        /// </summary>
        /// <param name="SubKey">注册表子键</param>
        /// <param name="KeyValue">键值名</param>
        /// <returns>读取到的键值</returns>
        public static Byte[] GetKey(string SubKey, string KeyValue)
        {
            Byte[] value = null;
            // Returns null when the key or value is missing, or when a text value holds a
            // non-digit character.
            using (RegKey rkey = new RegKey(HKEYRoot.CurrentUser, KeySub.Software, SubKey, true))
            {
                value = rkey.GetVal(KeyValue);
            }
            return value;
        }

        /// <summary>
        /// 读取指定注册项
        /// </summary>
        /// <typeparam name="T">返回值类型，可以是自定义类型（string/int/long/byte[]）</typeparam>
        /// <param name="rootKey">注册表主键</param>
        /// <param name="SubKey">注册表子键</param>
        /// <param name="KeyValue">注册项名</param>
        /// <param name="DefaultValue">读取失败后的返回值</param>
        /// <returns>读取到的注册项值</returns>
        public static T GetKey<T>(HKEYRoot rootKey, string SubKey, string KeyValue, T DefaultValue)
        {
            T value = default(T);
            // With KeySub.Custom, SubKey must be the full path below rootKey, for example
            // "Software\MyApp" rather than "MyApp".
            using (RegKey rkey = new RegKey(rootKey, KeySub.Custom, SubKey, true))
            {
                value = rkey.GetVal<T>(KeyValue, DefaultValue);
            }
            return value;
        }

        /// <summary>
        /// 读取指定字节类型注册项
        /// </summary>
        /// <param name="rootKey">注册表主键</param>
        /// <param name="SubKey">注册表子键</param>
        /// <param name="KeyValue">注册项名</param>
        /// <returns>读取到的注册项值</returns>
        public static Byte[] GetKey(HKEYRoot rootKey, string SubKey, string KeyValue)
        {
            Byte[] value = null;
            using (RegKey rkey = new RegKey(rootKey, KeySub.Custom, SubKey, true))
            {
                value = rkey.GetVal(KeyValue);
            }
            return value;
        }


        /// <summary>
        /// 设置注册项值,注册项路径为 CurrentUser\Software\子键名
        /// </summary>
        /// <typeparam name="T">键值类型</typeparam>
        /// <param name="SubKey">唯一系统标识 </param>
        /// <param name="KeyValue">注册项键值名</param>
        /// <param name="Value">要设置的注册项值</param>
        /// <returns>设置操作是否执行成功</returns>  
        public static bool SetKey<T>(string SubKey, string KeyValue, T Value)
        {
            bool bResult = false;
            // Write mode creates CurrentUser\Software\SubKey if it does not exist yet; leaving the
            // using block then closes the key.
            using (RegKey rkey = new RegKey(HKEYRoot.CurrentUser, KeySub.Software, SubKey, false) )
            {
                bResult = rkey.SetVal<T>(KeyValue,Value);
            }
            return bResult;
        }

        /// <summary>
        /// 设置字节类型注册项值,注册项路径为 CurrentUser\Software\子键名
        /// </summary>
        /// <param name="SubKey">唯一系统标识 </param>
        /// <param name="KeyValue">注册项键值名</param>
        /// <param name="ByteValue">要设置的注册项值</param>
        /// <returns>设置操作是否执行成功</returns>  
        public static bool SetKey(string SubKey, string KeyValue, Byte[] ByteValue)
        {
            bool bResult = false;
            using (RegKey rkey = new RegKey(HKEYRoot.CurrentUser, KeySub.Software, SubKey, false))
            {
                bResult = rkey.SetVal(KeyValue, ByteValue);
            }
            return bResult;
        }

        /// <summary>
        /// 设置注册项值
        /// </summary>
        /// <typeparam name="T">键值类型</typeparam>
        /// <param name="rootKey">注册表主键</param>
        /// <param name="SubKey">注册表子键</param>
        /// <param name="KeyValue">注册项键值名</param>
        /// <param name="Value">要设置的注册项值</param>
        /// <returns>设置操作是否执行成功</returns>  
        public static bool SetKey<T>(HKEYRoot rootKey, string SubKey, string KeyValue, T Value)
        {
            bool bResult = false;
            // Creating or opening a key for writing under LocalMachine usually needs administrator
            // rights. A refusal in the constructor escapes this method, because only SetVal
            // catches exceptions.
            using (RegKey rkey = new RegKey(rootKey, KeySub.Custom, SubKey, false))
            {
                bResult = rkey.SetVal<T>(KeyValue, Value);
            }
            return bResult;
        }

        /// <summary>
        /// 设置字节类型注册项值
        /// </summary>
        /// <param name="rootKey">注册表主键</param>
        /// <param name="SubKey">注册表子键</param>
        /// <param name="KeyValue">注册项键值名</param>
        /// <param name="ByteValue">要设置的注册项值</param>
        /// <returns>设置操作是否执行成功</returns>  
        public static bool SetKey(HKEYRoot rootKey, string SubKey, string KeyValue, Byte[] ByteValue)
        {
            bool bResult = false;
            using (RegKey rkey = new RegKey(rootKey, KeySub.Custom, SubKey, false))
            {
                bResult = rkey.SetVal(KeyValue, ByteValue);
            }
            return bResult;
        }

        /// <summary>
        /// 删除注册项值，注册项路径为 CurrentUser\Software\子键名
        /// </summary>
        /// <param name="SubKey">唯一系统标识 </param>
        /// <param name="KeyValue">注册项键值名</param>
        /// <returns></returns>
        public static bool DeleteKey(string SubKey, string KeyValue)
        {
            bool bResult = false;
            // Because the key is opened in write mode, deleting from a subkey that does not exist
            // first creates that empty subkey.
            using (RegKey rkey = new RegKey(HKEYRoot.CurrentUser, KeySub.Software, SubKey, false))
            {
                bResult = rkey.DeleteKey(KeyValue);
            }
            return bResult;
        }

        /// <summary>
        /// 删除注册项值
        /// </summary>
        /// <param name="rootKey">注册表主键</param>
        /// <param name="SubKey">注册表子键</param>
        /// <param name="KeyValue">注册项键值名</param>
        /// <returns></returns>
        public static bool DeleteKey(HKEYRoot rootKey, string SubKey, string KeyValue)
        {
            bool bResult = false;
            using (RegKey rkey = new RegKey(rootKey, KeySub.Custom, SubKey, false))
            {
                bResult = rkey.DeleteKey(KeyValue);
            }
            return bResult;
        }

        #endregion

        #region 释放资源

        /// <summary>
        /// 释放该对象所占资源。
        /// 1.释放资源
        /// 2.调用 GC.SuppressFinalize,通知垃圾回收器不再调用对象的终结器
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Runs after cleanup so the finalizer will not call Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源。
        /// </summary>
        /// <param name="disposing">true:代码中主动显式调用Dispose函数释放对象</param>
        protected virtual void Dispose(bool disposing)
        {
            // Guards repeated calls; an explicit Dispose also closes the RegistryKey handle.
            if (!_disposed)
            {
                // Only an explicit Dispose closes the handle; on the finalizer path the reference
                // is simply dropped.
                if (disposing && _RegKey != null)
                    _RegKey.Close();
                //清理非托管资源
                _RegKey = null;
                //进行标记
                _disposed = true;
            }
        }

        #endregion
    }
}

/*
 * Holds named delegate types for common function shapes, grouped by return type (bool, DateTime,
 * int, object, string, void). Each takes either no parameter or one parameter of the type named in
 * its suffix, so callers can share these instead of declaring their own.
 */
namespace Yaulw.Other
{
    public static class DelegateCollection
    {
        public delegate bool Bool_Func();
        public delegate bool Bool_Param1_String_Func(string str1);
        /// <summary>
        /// Because this takes a WPF Window, code using it needs the PresentationFramework assembly.
        /// </summary>
        public delegate bool Bool_Param1_Window_Func(System.Windows.Window window);


        public delegate System.DateTime DateTime_Func();


        public delegate int Int_Func();


        public delegate object Obj_Func();


        public delegate string String_Param1_Bool_Func(bool bool1);
        public delegate string String_Param1_String_Func(string str1);


        public delegate void Void_Func();
        public delegate void Void_Param1_DateTime_Func(System.DateTime dt1);
        public delegate void Void_Param1_Exception_Func(System.Exception ex1);
        public delegate void Void_Param1_Int_Func(int int1);
        public delegate void Void_Param1_String_Func(string str1);
    }
}

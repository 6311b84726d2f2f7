/*
 * Declares one version check in three overloads: a string, a Versioning value or a System.Version.
 */
namespace Yaulw.Other
{
    /// <summary>
    /// クラスが生成された時と使用されている言語,機能,ライブラリのバージョンをチェックします
    /// </summary>
    public interface IVersionSupported
    {
        bool IsSupported(string Version);
        bool IsSupported(Versioning Version);
        bool IsSupported(System.Version Version);
    }
}

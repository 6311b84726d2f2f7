/*
 * Models a four-part version (major, minor, build, revision) in which any part may be the wildcard
 * STAR_ALL, and checks whether another version falls within it. A Versioning is built from a
 * dotted string, from ints, from System.Version, or from a file's version resource. Strings pass
 * through IsValidVersionStr and then ParseVersion, and VersionToVersionString turns the parts back
 * into text. IsSupported first uses CompareTo, where a wildcard's -1 sorts below every number, and
 * then matches part by part with wildcards. Versionings splits a semicolon separated list into
 * sorted Versioning objects and reports support when any one of them supports the candidate.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;


namespace Yaulw.Other
{
    /// <summary>
    /// A version, or (with Versionings) a semicolon separated list of versions. Each version can have four parts: major version,
    /// minor version, build number and revision number. If a part is absent, it is treated as a wildcard. An asterisk ('*') is
    /// treated as a wildcard at the level at which it is placed.
    /// 
    /// 1.0.0 Indicates version 1.0.0 with any revision number.
    /// 5.0.* Indicates all build numbers of version 5.0.
    /// *Indicates all versions.
    /// </summary>
    public class Versioning : ICloneable, IComparable, IVersionSupported
    {
        /// <summary>
        /// The wildcard value for a part. It is -1, so it sorts below every real part in CompareTo,
        /// and the int constructors refuse any part below it.
        /// </summary>
        public const int STAR_ALL = -1;
        
        /// <summary>
        /// Only digits reach Int32.Parse, since no sign character is allowed, so every parsed part
        /// is 0 or more.
        /// </summary>
        private const string CharSet_AllowedNumeric = "0123456789";
        /// <summary>
        /// The allowed characters for one version or for a list. The semicolon is let through here
        /// for Versionings, so the single-version paths must reject it themselves.
        /// </summary>
        private const string CharSet_AllowedVersionChars = CharSet_AllowedNumeric + "*" + ";" + ".";

        /// <summary>
        /// Each part starts as STAR_ALL, so a constructor that sets only some parts leaves the rest
        /// as wildcards; for example, Versioning(1, 2) prints as "1.2.*.*".
        /// </summary>
        int _MajorVersion = STAR_ALL;
        int _MinorVersion = STAR_ALL;
        int _BuildNumber = STAR_ALL;
        int _RevisionNumber = STAR_ALL;

        public Versioning(string strVersion)
        {
            // IsValidVersionStr accepts lists, so the separate semicolon test keeps a single
            // Versioning from being built out of "1.0;2.0".
            if (false == IsValidVersionStr(strVersion) || strVersion.Contains(";"))
                throw new ArgumentException("Invalid Version String");

            ParseVersion(strVersion, out _MajorVersion, out _MinorVersion, out _BuildNumber, out _RevisionNumber);
        }

        public Versioning(int MajorVersion, int MinorVersion)
        {
            // Each part must be 0 or more, or exactly STAR_ALL. For example, (1, -2) throws, while
            // (1, -1) means version 1 with any minor.
            if (MajorVersion >= STAR_ALL && MinorVersion >= STAR_ALL)
            {
                _MajorVersion = MajorVersion;
                _MinorVersion = MinorVersion;
            }
            else
                throw new ArgumentException("MajorVersion or MinorVersion is invalid");
        }

        public Versioning(int MajorVersion, int MinorVersion, int BuildNumber)
        {
            // Each part must be STAR_ALL or more.
            if (MajorVersion >= STAR_ALL && MinorVersion >= STAR_ALL && BuildNumber >= STAR_ALL)
            {
                _MajorVersion = MajorVersion;
                _MinorVersion = MinorVersion;
                _BuildNumber = BuildNumber;
            }
            else
                throw new ArgumentException("MajorVersion,MinorVersion, or BuildNumber is invalid");
        }

        public Versioning(int MajorVersion, int MinorVersion, int BuildNumber, int RevisionNumber)
        {
            // As in the three-part constructor, each part must be STAR_ALL or more.
            if (MajorVersion >= STAR_ALL && MinorVersion >= STAR_ALL && BuildNumber >= STAR_ALL && RevisionNumber >= STAR_ALL)
            {
                _MajorVersion = MajorVersion;
                _MinorVersion = MinorVersion;
                _BuildNumber = BuildNumber;
                _RevisionNumber = RevisionNumber;
            }
            else
                throw new ArgumentException("MajorVersion,MinorVersion, BuildNumber, or RevisionNumber is invalid");
        }

        public Versioning(Version version)
        {
            // System.Version reports -1 for a build or revision it does not define, which equals
            // STAR_ALL, so new Version(2, 1) becomes "2.1.*.*".
            _MajorVersion = version.Major;
            _MinorVersion = version.Minor;
            _BuildNumber = version.Build;
            _RevisionNumber = version.Revision;
        }

        public string Version
        {
            get
            {
                // Every field stays at STAR_ALL or above, so the text always has four
                // dot-separated parts, with '*' for each wildcard.
                return VersionToVersionString(_MajorVersion, _MinorVersion, _BuildNumber, _RevisionNumber);
            }
            set
            {
                // ParseVersion resets all four parts to STAR_ALL before reading, so assigning "3"
                // clears any earlier minor, build and revision. The out parameters write the
                // fields directly, so "1..2" throws after the fields have already become 1.*.*.*.
                if (IsValidVersionStr(value) == true && !value.Contains(";"))
                    ParseVersion(value, out _MajorVersion, out _MinorVersion, out _BuildNumber, out _RevisionNumber);
                else
                    throw new ArgumentException("Invalid Version String");
            }
        }

        #region Static Methods...

        /// <summary>
        /// Return the file verision as a Versioning object
        /// </summary>
        /// <param name="FileNameNPath"></param>
        /// <returns></returns>
        public static Versioning GetFileVersioning(string FileNameNPath)
        {
            // Returns null for an empty path, a missing file or any failure while reading the
            // version resource. IsSupportedFile passes that null on, and there it counts as
            // unsupported.
            if (string.IsNullOrEmpty(FileNameNPath) == false && System.IO.File.Exists(FileNameNPath))
            {
                try
                {
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(FileNameNPath);

                    // FilePrivatePart is the fourth field of the file version and fills the
                    // revision.
                    return new Versioning(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
                }
                catch (Exception)
                {
                    // do nothing
                }
            }

            return null;
        }

        #endregion

        #region Static Helper Functions : Public...

        // Takes the format "1.0.0.0" (any part may be '*') and returns its parts.
        // A semicolon separated list is not allowed here
        public static void ParseVersion(string strVersion, out int MajorVersion, out int MinorVersion, out int BuildNumber, out int RevisionNumber)
        {
            if (false == IsValidVersionStr(strVersion) || strVersion.Contains(";"))
                throw new ArgumentException("Invalid Version String");

            // defaults
            MajorVersion = STAR_ALL;
            MinorVersion = STAR_ALL;
            BuildNumber = STAR_ALL;
            RevisionNumber = STAR_ALL;

            // An empty segment, as in "1..2", or a number past int's range makes Int32.Parse
            // throw, and the string is refused.
            string[] parts = strVersion.Split(new char[] { '.' });

            try
            {
                // Only the first four dot-separated parts are read, so the fifth part of
                // "1.2.3.4.5" is ignored. A part is a wildcard only when it is exactly "*", so
                // "1*" reaches Int32.Parse and is refused.
                for (int iPart = 0; iPart < parts.Length; ++iPart)
                {
                    if (iPart == 0)
                    {
                        if (parts[0] != "*")
                            MajorVersion = Int32.Parse(parts[0]);
                    }
                    else if (iPart == 1)
                    {
                        if (parts[1] != "*")
                            MinorVersion = Int32.Parse(parts[1]);
                    }
                    else if (iPart == 2)
                    {
                        if (parts[2] != "*")
                            BuildNumber = Int32.Parse(parts[2]);
                    }
                    else if (iPart == 3)
                    {
                        if (parts[3] != "*")
                            RevisionNumber = Int32.Parse(parts[3]);
                    }
                }
            }
            catch (Exception)
            {
                // Every parse failure is reported as the same ArgumentException that the validity
                // check throws.
                throw new ArgumentException("Invalid Version String");
            }
        }

        /// <summary>
        /// Builds the text from left to right, and a major below STAR_ALL yields an empty string.
        /// With the defaults, VersionToVersionString(5) gives "5.*.*.*" and (5, 0, 3) gives
        /// "5.0.3.*".
        /// </summary>
        public static string VersionToVersionString(int MajorVersion, int MinorVersion = STAR_ALL, int BuildNumber = STAR_ALL, int RevisionNumber = STAR_ALL)
        {
            string strVersion = string.Empty;

            if (MajorVersion >= STAR_ALL)
            {
                if (MajorVersion == STAR_ALL)
                    strVersion += "*";
                else
                    strVersion += MajorVersion.ToString();

                if (MinorVersion >= STAR_ALL)
                {
                    strVersion += ".";

                    if (MinorVersion == STAR_ALL)
                        strVersion += "*";
                    else
                        strVersion += MinorVersion.ToString();
                }

                if (BuildNumber >= STAR_ALL)
                {
                    strVersion += ".";

                    if (BuildNumber == STAR_ALL)
                        strVersion += "*";
                    else
                        strVersion += BuildNumber.ToString();
                }

                if (RevisionNumber >= STAR_ALL)
                {
                    strVersion += ".";

                    if (RevisionNumber == STAR_ALL)
                        strVersion += "*";
                    else
                        strVersion += RevisionNumber.ToString();
                }
            }

            return strVersion;
        }

        #endregion

        #region Private Helper Function...

        #region ContainsOnlyLegalChars(string TextToEvaluate, string TextToEvaluateWith)

        /// <summary>
        /// Returns true for an empty string, since no character fails; IsValidVersionStr rules out
        /// empty input before calling it.
        /// </summary>
        private static bool ContainsOnlyLegalChars(string TextToEvaluate, string TextToEvaluateWith)
        {
            char[] textAsChars = TextToEvaluate.ToCharArray();

            for (int i = 0; i < textAsChars.Length; i++)
            {
                char c = textAsChars[i];

                bool legal = (TextToEvaluateWith.IndexOf(c) >= 0);

                if (legal == false)
                    return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Checks only that the string is non-empty and made of digits, '*', '.' and ';'.
        /// Structures such as "1..2" or "*5" pass here and are refused later by ParseVersion.
        /// </summary>
        public static bool IsValidVersionStr(string VersionStr)
        {
            bool isValid = false;

            if (string.IsNullOrEmpty(VersionStr))
            {
                isValid = false;
            }
            else if (VersionStr.Length < 1 && VersionStr.Length > 14)   // simple
            {
                isValid = false;
            }
            else if (ContainsOnlyLegalChars(VersionStr, CharSet_AllowedVersionChars) == false)
            {
                isValid = false;
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Every part of any instance is STAR_ALL or above, so the four-part constructor accepts
        /// them and the copy is a separate object.
        /// </summary>
        public object Clone()
        {
            return new Versioning(_MajorVersion, _MinorVersion, _BuildNumber, _RevisionNumber);
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Orders by major, then minor, then build, then revision, stopping at the first part that
        /// differs. A wildcard (-1) sorts before 0, so "1.*" ranks below "1.0". Anything that is
        /// not a Versioning, null included, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Versioning)
            {
                Versioning ToBeComparedWith = (Versioning)obj;

                int Result = 0;
                
                Result = _MajorVersion.CompareTo(ToBeComparedWith._MajorVersion);
                if (Result == 0)
                    Result = _MinorVersion.CompareTo(ToBeComparedWith._MinorVersion);
                if (Result == 0)
                    Result = _BuildNumber.CompareTo(ToBeComparedWith._BuildNumber);
                if (Result == 0)
                    Result = _RevisionNumber.CompareTo(ToBeComparedWith._RevisionNumber);

                return Result;
            }
            else
            {
                throw new ArgumentException("object is not a Versioning");
            }
        }

        #endregion

        #region IVersionSupported Members

        /// <summary>
        /// The string must hold a single version; a list or malformed text makes the constructor
        /// throw.
        /// </summary>
        public bool IsSupported(string Version)
        {
            Versioning version = new Versioning(Version);

            return this.IsSupported(version);
        }

        public bool IsSupported(Versioning Version)
        {
            if (Version != null)
            {
                int result = this.CompareTo(Version);

                // they are the same version
                if (result == 0)
                {
                    return true;
                }

                // I'm above them
                if (result == 1)
                {
                    return false;
                }

                // I'm below them : now they have to match me in every place (MAJOR, MINOR, BuildNumber, RevisionNumber),
                // where a STAR_ALL of mine matches anything
                if ((_MajorVersion == STAR_ALL || _MajorVersion == Version._MajorVersion) &&
                    (_MinorVersion == STAR_ALL || _MinorVersion == Version._MinorVersion) &&
                    (_BuildNumber == STAR_ALL || _BuildNumber == Version._BuildNumber) &&
                    (_RevisionNumber == STAR_ALL || _RevisionNumber == Version._RevisionNumber))
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsSupported(Version Version)
        {
            // An undefined build or revision in System.Version is -1, which this constructor
            // accepts as STAR_ALL.
            Versioning versioning = new Versioning(Version.Major, Version.Minor, Version.Build, Version.Revision);

            return this.IsSupported(versioning);
        }

        #endregion
    }

    /// <summary>
    /// Works on semicolon separated lists such as "1.0;2.*", turning them into Versioning objects
    /// and asking each one in turn.
    /// </summary>
    public static class Versionings
    {
        #region Simplifying Functions Available...

        #region ParseVersions

        /// <summary>
        /// Takes the string of the same versions for Versionings and parses them into array of Versioning objects
        /// </summary>
        /// <param name="strVersions"></param>
        /// <returns></returns>
        public static Versioning[] ParseVersions(string strVersions)
        {
            List<Versioning> versions = new List<Versioning>();

            // Returns null for empty text or for characters outside the allowed set. Each segment
            // is then parsed on its own and throws if malformed, so "1.0;" fails on its empty last
            // segment.
            if (Versioning.IsValidVersionStr(strVersions) == false)
                return null;

            string[] arrVersions = strVersions.Split(new char[] { ';' });

            foreach (string strVersion in arrVersions)
                versions.Add(new Versioning(strVersion));

            // sort the versions so that the lowest values are first, as they would make up the supported range
            versions.Sort();

            return versions.ToArray();
        }

        #endregion
        #region IsSupportedFile

        public static bool IsSupportedFile(string strVersions, string FileNameNPath)
        {
            Versioning[] versions = ParseVersions(strVersions);

            // When the file is missing or unreadable, the null Versioning makes every entry's
            // IsSupported return false.
            Versioning versioningToCheck = Versioning.GetFileVersioning(FileNameNPath);

            return IsSupported(versions, versioningToCheck);
        }

        public static bool IsSupportedFile(Versioning[] Versions, string FileNameNPath)
        {
            Versioning versioningToCheck = Versioning.GetFileVersioning(FileNameNPath);

            return IsSupported(Versions, versioningToCheck);
        }

        #endregion
        #region IsSupported Version

        public static bool IsSupported(string strVersions, string strVersion)
        {
            Versioning[] Versions = ParseVersions(strVersions);

            return IsSupported(Versions, new Versioning(strVersion));
        }

        /// <summary>
        /// Returns true at the first entry that covers the candidate, and false for an empty array.
        /// ParseVersions sorts ascending, so lower patterns are asked first.
        /// </summary>
        public static bool IsSupported(Versioning[] Versions, Versioning Version)
        {
            foreach (var v in Versions)
            {
                if (v.IsSupported(Version))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the same search for a System.Version; each entry converts it through its own
        /// IsSupported overload.
        /// </summary>
        public static bool IsSupported(Versioning[] Versions, Version Version)
        {
            foreach (var v in Versions)
            {
                if (v.IsSupported(Version))
                    return true;
            }

            return false;
        }

        #endregion

        #endregion
    }
}

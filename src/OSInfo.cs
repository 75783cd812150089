/*
 * Maps the running platform, read from Environment.OSVersion, to a path separator and to the pair
 * of keys used as the control modifier. Both properties throw SystemException for any platform
 * outside the Unix, Mac and Windows families.
 */
using Microsoft.Xna.Framework.Input;
using System;

namespace Grappling_Game
{
    public static class OSInfo
    {
        public static PlatformID OS
        {
            get
            {
                return Environment.OSVersion.Platform;
            }
        }

        public static char FilepathDelimiter
        {
            get
            {
                switch (OS)
                {
                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                        return '/';
                    case PlatformID.Win32S:
                    case PlatformID.Win32Windows:
                    case PlatformID.Win32NT:
                    case PlatformID.WinCE:
                        return '\\';
                    default:
                        throw new SystemException("Unknown or unsupported OS");
                }
            }
        }

        /// <summary>
        /// Filled lazily by ControlKeys on its first successful call and reused afterwards.
        /// </summary>
        private static Keys[] controlKeys;

        public static Keys[] ControlKeys
        {
            get
            {
                if (controlKeys == null)
                {
                    controlKeys = new Keys[2];
                    switch (OS)
                    {
                        case PlatformID.Unix:
                        case PlatformID.MacOSX:
                            // Unix and MacOSX get the Windows keys as the modifier pair.
                            controlKeys[0] = Keys.LeftWindows;
                            controlKeys[1] = Keys.RightWindows;
                            return controlKeys;
                        case PlatformID.Win32S:
                        case PlatformID.Win32Windows:
                        case PlatformID.Win32NT:
                        case PlatformID.WinCE:
                            controlKeys[0] = Keys.LeftControl;
                            controlKeys[1] = Keys.RightControl;
                            return controlKeys;
                        default:
                            // Resetting the cache means each later call runs the switch again and
                            // throws again, rather than returning a half-filled array.
                            controlKeys = null;
                            throw new SystemException("Unknown or unsupported OS");
                    }
                }
                // Once the pair is cached, callers get a copy, so changing that copy leaves the
                // stored pair alone.
                return (Keys[])controlKeys.Clone();
            }
        }
    }
}

/*
 * Adds an EnumerateFiles extension to DriveInfo that passes the drive's root name to a new
 * MFTScanner and returns its file sequence.
 */
using SpeedBall.Model;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;

namespace SpeedBall.SearchEngine
{
    public static class DriveInfoExtension
    {
        public static IEnumerable<string> EnumerateFiles(this DriveInfo drive)
        {
            return new MFTScanner().EnumerateFiles(drive.Name);
        }
    }


}

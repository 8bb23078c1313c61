/*
 * Walks a drive depth-first with an explicit stack instead of recursion, lazily yielding each file
 * path as the caller enumerates; a folder that throws an access or I/O error is skipped whole.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SpeedBall.Model
{
    /// <summary>Lists every file of a drive, skipping folders it may not read.</summary>
    public class MFTScanner
    {
        public IEnumerable<string> EnumerateFiles(string driveRootName)
        {
            var folders = new Stack<string>();
            folders.Push(driveRootName);
            while (folders.Count > 0)
            {
                string folder = folders.Pop();
                string[] files;
                string[] subFolders;
                try
                {
                    // Both lists are read before any file is yielded, so a folder that fails on
                    // either call yields nothing.
                    files = Directory.GetFiles(folder);
                    subFolders = Directory.GetDirectories(folder);
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                {
                    continue;
                }
                foreach (string file in files)
                {
                    yield return file;
                }
                foreach (string sub in subFolders)
                {
                    folders.Push(sub);
                }
            }
        }
    }
}

/*
 * Records a log file's path, length and last write time so a list of them can be sorted for
 * deletion.
 */
using System;

namespace ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging
{
    internal class DeleteFileInfo : IComparable<DeleteFileInfo>
    {
        private readonly DateTime m_LastWriteTime;

        internal DeleteFileInfo(string filePath, long length, DateTime lastWriteTime)
        {
            FilePath = filePath;
            Length = length;
            m_LastWriteTime = lastWriteTime;
        }

        internal string FilePath { get; private set; }
        internal long Length { get; private set; }

        #region Implementation of IComparable<in DeleteFileInfo>

        /// <summary>
        /// Compares in ascending order of last write time, so List.Sort puts the oldest file first.
        /// </summary>
        public int CompareTo(DeleteFileInfo other)
        {
            return m_LastWriteTime.CompareTo(other.m_LastWriteTime);
        }

        #endregion
    }
}

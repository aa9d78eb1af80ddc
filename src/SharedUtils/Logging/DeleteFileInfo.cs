using System;

namespace ZalriLio.Logging.SharedUtilsLog.SharedUtils.Logging
{
    /// <summary>
    /// Path, size and last write time of one file in the log folder, ordered by age for size
    /// trimming.
    /// </summary>
    internal class DeleteFileInfo : IComparable<DeleteFileInfo>
    {
        private readonly DateTime m_LastWriteTime;

        internal DeleteFileInfo(string fileName, long length, DateTime lastWriteTime)
        {
            Name = fileName;
            Length = length;
            m_LastWriteTime = lastWriteTime;
        }

        internal string Name { get; private set; }
        internal long Length { get; private set; }

        #region Implementation of IComparable<in DeleteFileInfo>

        /// <summary>
        /// Ascending by last write time (UTC), so List.Sort puts the oldest file first.
        /// </summary>
        public int CompareTo(DeleteFileInfo other)
        {
            return m_LastWriteTime.CompareTo(other.m_LastWriteTime);
        }

        #endregion
    }
}

using Common;

namespace Win.Misc
{
    /// <summary>
    /// Windows restore points, begun before a change and ended after it.
    /// </summary>
    public class SysRestore
    {
        public enum RestoreType
        {
            Restore = 6,
            FirstRun = 11,
            ModifySettings = 12
        }

        /// <summary>
        /// Returns 0 with the restore point's sequence number, else the error status with 0.
        /// </summary>
        public static int StartRestore(string description, RestoreType type, out long sequence)
        {
            PInvoke.RESTOREPOINTINFO info = new PInvoke.RESTOREPOINTINFO();
            info.dwEventType = PInvoke.BEGIN_SYSTEM_CHANGE;
            info.dwRestorePtType = (int)type;
            info.szDescription = description;

            PInvoke.STATEMGRSTATUS status;
            PInvoke.SRSetRestorePoint(ref info, out status);

            sequence = status.nStatus == 0 ? status.llSequenceNumber : 0;
            return status.nStatus;
        }

        public static int StartRestore(string description, out long sequence)
        {
            return StartRestore(description, RestoreType.ModifySettings, out sequence);
        }

        public static void EndRestore(long sequence)
        {
            PInvoke.RESTOREPOINTINFO info = new PInvoke.RESTOREPOINTINFO();
            info.dwEventType = PInvoke.END_SYSTEM_CHANGE;
            info.llSequenceNumber = sequence;

            PInvoke.STATEMGRSTATUS status;
            PInvoke.SRSetRestorePoint(ref info, out status);
        }
    }
}

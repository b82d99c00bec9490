using Microsoft.VisualBasic.FileIO;

namespace Win.DiskCleaner.Misc
{
    public class Utils
    {
        public static void SendFileToRecycleBin(string fileName)
        {
            // Sends the file to the Recycle Bin instead of deleting it; only error dialogs are
            // shown.
            FileSystem.DeleteFile(fileName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
        }
    }
}

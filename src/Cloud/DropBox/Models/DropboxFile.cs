using System.IO;

namespace MidaDor.Cloud.DropBox.Models
{
    /// <summary>
    /// Holds a file fetched from Dropbox in a local temporary location until it is moved into place
    /// or discarded.
    /// </summary>
    public class DropboxFile
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public FileInfo LocalFileInfo { get; set; }
		
		/// <summary>
		/// Any existing file at savePath is removed first, since MoveTo fails when the destination
		/// exists; a failed move is thrown to the caller.
		/// </summary>
		public void SaveFile(string savePath)
		{
			FileInfo f = new FileInfo(savePath);
			if (f.Exists)
			{
				try { f.Delete(); }
				catch { }
			}
			LocalFileInfo.MoveTo(savePath);
		}
		
		public void Dispose()
		{
		    if (LocalFileInfo.Exists)
		    {
				try { LocalFileInfo.Delete(); }
				catch { }
			}
		}

    }
}

using System;
using System.IO;
using System.Windows.Forms;

namespace AutoUpdate
{
	/// <summary>
	/// Asks the user for a folder. After OK, fullPath holds the chosen folder and info describes it.
	/// </summary>
	public class FolderSelect
	{
		public string fullPath;
		public FileInfo info;

		public FolderSelect()
		{
			fullPath = "";
			info = null;
		}

		public DialogResult ShowDialog()
		{
			FolderBrowserDialog folderdlg = new FolderBrowserDialog();
			DialogResult result = folderdlg.ShowDialog();
			if(result == DialogResult.OK)
			{
				fullPath = folderdlg.SelectedPath;
				info = new FileInfo(fullPath);
			}
			folderdlg.Dispose();
			return result;
		}
	}
}

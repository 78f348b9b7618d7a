using System;
using System.Windows.Forms;

namespace AutoUpdate
{
	/// <summary>
	/// Asks the user for a folder. After OK, fullPath holds the chosen folder.
	/// </summary>
	public class FolderSelect
	{
		public string fullPath;

		public FolderSelect()
		{
			fullPath = "";
		}

		public DialogResult ShowDialog()
		{
			FolderBrowserDialog folderdlg = new FolderBrowserDialog();
			DialogResult result = folderdlg.ShowDialog();
			if(result == DialogResult.OK)
			{
				fullPath = folderdlg.SelectedPath;
			}
			folderdlg.Dispose();
			return result;
		}
	}
}

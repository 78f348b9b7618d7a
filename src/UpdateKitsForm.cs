/*
 * A Windows Forms dialog that lets the user pick one update kit file per platform (AIX, HP-UX,
 * Solaris, Tru64, Linux, Windows, VMS) under a root folder. The constructor stores the starting
 * path and calls setup. setup fills each text box with a fixed file name under that root and
 * blanks the box if the file is absent, then set_kits copies the boxes into the public kit_
 * fields. Each Browse button replaces one box and its field, and Select Root reruns setup on a new
 * folder. Ok and Cancel dispose the form and set return_value to 1 or 0, which, like the kit_
 * fields, is public for the holder of the form to read.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace AutoUpdate
{
	/// <summary>
	/// Summary description for UpdateKitsForm.
	/// </summary>
	public class UpdateKitsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox_KITS;
		private System.Windows.Forms.Button button_OK;
		private System.Windows.Forms.Button button_CANCEL;

		/// <summary>
		/// Set to 1 by Ok and 0 by Cancel. Until either is clicked it keeps the int default of 0,
		/// so a form closed any other way reads the same as Cancel.
		/// </summary>
		public int return_value;
		
		private System.Windows.Forms.Label label_AIX;
		private System.Windows.Forms.Label label_HP;
		private System.Windows.Forms.Label label_SUN;
		private System.Windows.Forms.Label label_TRU;
		private System.Windows.Forms.Label label_WIN;
		private System.Windows.Forms.Label label_VMS;

		private System.Windows.Forms.TextBox textBox_AIX;
		private System.Windows.Forms.TextBox textBox_HP;
		private System.Windows.Forms.TextBox textBox_SUN;
		private System.Windows.Forms.TextBox textBox_TRU;
		private System.Windows.Forms.TextBox textBox_WIN;
		private System.Windows.Forms.TextBox textBox_VMS;
		private System.Windows.Forms.Button button_AIX;
		private System.Windows.Forms.Button button_HP;
		private System.Windows.Forms.Button button_SUN;
		private System.Windows.Forms.Button button_TRU;
		private System.Windows.Forms.Button button_WIN;
		private System.Windows.Forms.Button button_VMS;
		
		/// <summary>
		/// Folder every Browse dialog opens in. It is set only by the constructor, so Select Root
		/// changes the prefilled paths but not where browsing starts.
		/// </summary>
		public string initial_directory;
		public string kit_root;

		private System.Windows.Forms.Label label_LINUX;
		private System.Windows.Forms.TextBox textBox_LINUX;
		private System.Windows.Forms.Button button_LINUX;

		/// <summary>
		/// Each kit_ field holds the chosen path for its platform, or an empty string when no file
		/// was found or chosen. Only set_kits and the matching Browse handler update them, so text
		/// typed straight into a box is not reflected here.
		/// </summary>
		public string kit_linux;
		public string kit_hp;
		public string kit_sun;
		public string kit_aix;
		public string kit_tru64;
		public string kit_vms;
		public string kit_windows;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button_ROOT;
		private System.Windows.Forms.TextBox textBox_ROOT;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UpdateKitsForm(string str_initial_path)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Stored before setup runs so the Browse dialogs start in the same folder that the
			// kits were looked up in.
			initial_directory = str_initial_path;
			setup(str_initial_path);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is released, and only on an explicit dispose; the base
			// class then tears down the window and child controls.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}	

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox_KITS = new System.Windows.Forms.GroupBox();
			this.button_LINUX = new System.Windows.Forms.Button();
			this.textBox_LINUX = new System.Windows.Forms.TextBox();
			this.label_LINUX = new System.Windows.Forms.Label();
			this.button_VMS = new System.Windows.Forms.Button();
			this.button_WIN = new System.Windows.Forms.Button();
			this.button_TRU = new System.Windows.Forms.Button();
			this.button_SUN = new System.Windows.Forms.Button();
			this.button_HP = new System.Windows.Forms.Button();
			this.button_AIX = new System.Windows.Forms.Button();
			this.textBox_VMS = new System.Windows.Forms.TextBox();
			this.textBox_WIN = new System.Windows.Forms.TextBox();
			this.textBox_TRU = new System.Windows.Forms.TextBox();
			this.textBox_SUN = new System.Windows.Forms.TextBox();
			this.textBox_HP = new System.Windows.Forms.TextBox();
			this.textBox_AIX = new System.Windows.Forms.TextBox();
			this.label_VMS = new System.Windows.Forms.Label();
			this.label_WIN = new System.Windows.Forms.Label();
			this.label_TRU = new System.Windows.Forms.Label();
			this.label_SUN = new System.Windows.Forms.Label();
			this.label_HP = new System.Windows.Forms.Label();
			this.label_AIX = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_CANCEL = new System.Windows.Forms.Button();
			this.button_ROOT = new System.Windows.Forms.Button();
			this.textBox_ROOT = new System.Windows.Forms.TextBox();
			this.groupBox_KITS.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox_KITS
			// 
			this.groupBox_KITS.Controls.Add(this.button_LINUX);
			this.groupBox_KITS.Controls.Add(this.textBox_LINUX);
			this.groupBox_KITS.Controls.Add(this.label_LINUX);
			this.groupBox_KITS.Controls.Add(this.button_VMS);
			this.groupBox_KITS.Controls.Add(this.button_WIN);
			this.groupBox_KITS.Controls.Add(this.button_TRU);
			this.groupBox_KITS.Controls.Add(this.button_SUN);
			this.groupBox_KITS.Controls.Add(this.button_HP);
			this.groupBox_KITS.Controls.Add(this.button_AIX);
			this.groupBox_KITS.Controls.Add(this.textBox_VMS);
			this.groupBox_KITS.Controls.Add(this.textBox_WIN);
			this.groupBox_KITS.Controls.Add(this.textBox_TRU);
			this.groupBox_KITS.Controls.Add(this.textBox_SUN);
			this.groupBox_KITS.Controls.Add(this.textBox_HP);
			this.groupBox_KITS.Controls.Add(this.textBox_AIX);
			this.groupBox_KITS.Controls.Add(this.label_VMS);
			this.groupBox_KITS.Controls.Add(this.label_WIN);
			this.groupBox_KITS.Controls.Add(this.label_TRU);
			this.groupBox_KITS.Controls.Add(this.label_SUN);
			this.groupBox_KITS.Controls.Add(this.label_HP);
			this.groupBox_KITS.Controls.Add(this.label_AIX);
			this.groupBox_KITS.Controls.Add(this.button1);
			this.groupBox_KITS.Location = new System.Drawing.Point(16, 48);
			this.groupBox_KITS.Name = "groupBox_KITS";
			this.groupBox_KITS.Size = new System.Drawing.Size(600, 320);
			this.groupBox_KITS.TabIndex = 0;
			this.groupBox_KITS.TabStop = false;
			this.groupBox_KITS.Text = "Selected Kits";
			this.groupBox_KITS.Enter += new System.EventHandler(this.groupBox_KITS_Enter);
			// 
			// button_LINUX
			// 
			this.button_LINUX.Location = new System.Drawing.Point(496, 104);
			this.button_LINUX.Name = "button_LINUX";
			this.button_LINUX.TabIndex = 20;
			this.button_LINUX.Text = "Browse..";
			this.button_LINUX.Click += new System.EventHandler(this.button_LINUX_Click);
			// 
			// textBox_LINUX
			// 
			this.textBox_LINUX.Location = new System.Drawing.Point(136, 112);
			this.textBox_LINUX.Name = "textBox_LINUX";
			this.textBox_LINUX.Size = new System.Drawing.Size(336, 20);
			this.textBox_LINUX.TabIndex = 19;
			this.textBox_LINUX.Text = "";
			// 
			// label_LINUX
			// 
			this.label_LINUX.Location = new System.Drawing.Point(32, 120);
			this.label_LINUX.Name = "label_LINUX";
			this.label_LINUX.Size = new System.Drawing.Size(64, 16);
			this.label_LINUX.TabIndex = 18;
			this.label_LINUX.Text = "Linux:";
			// 
			// button_VMS
			// 
			this.button_VMS.Location = new System.Drawing.Point(496, 272);
			this.button_VMS.Name = "button_VMS";
			this.button_VMS.TabIndex = 17;
			this.button_VMS.Text = "Browse...";
			this.button_VMS.Click += new System.EventHandler(this.button_VMS_Click);
			// 
			// button_WIN
			// 
			this.button_WIN.Location = new System.Drawing.Point(496, 232);
			this.button_WIN.Name = "button_WIN";
			this.button_WIN.TabIndex = 16;
			this.button_WIN.Text = "Browse...";
			this.button_WIN.Click += new System.EventHandler(this.button_WIN_Click);
			// 
			// button_TRU
			// 
			this.button_TRU.Location = new System.Drawing.Point(496, 192);
			this.button_TRU.Name = "button_TRU";
			this.button_TRU.TabIndex = 15;
			this.button_TRU.Text = "Browse...";
			this.button_TRU.Click += new System.EventHandler(this.button_TRU_Click);
			// 
			// button_SUN
			// 
			this.button_SUN.Location = new System.Drawing.Point(496, 144);
			this.button_SUN.Name = "button_SUN";
			this.button_SUN.TabIndex = 14;
			this.button_SUN.Text = "Browse...";
			this.button_SUN.Click += new System.EventHandler(this.button_SUN_Click);
			// 
			// button_HP
			// 
			this.button_HP.Location = new System.Drawing.Point(496, 64);
			this.button_HP.Name = "button_HP";
			this.button_HP.TabIndex = 13;
			this.button_HP.Text = "Browse...";
			this.button_HP.Click += new System.EventHandler(this.button_HP_Click);
			// 
			// button_AIX
			// 
			this.button_AIX.Location = new System.Drawing.Point(496, 24);
			this.button_AIX.Name = "button_AIX";
			this.button_AIX.TabIndex = 12;
			this.button_AIX.Text = "Browse...";
			this.button_AIX.Click += new System.EventHandler(this.button_AIX_Click);
			// 
			// textBox_VMS
			// 
			this.textBox_VMS.Location = new System.Drawing.Point(136, 280);
			this.textBox_VMS.Name = "textBox_VMS";
			this.textBox_VMS.Size = new System.Drawing.Size(336, 20);
			this.textBox_VMS.TabIndex = 11;
			this.textBox_VMS.Text = "";
			// 
			// textBox_WIN
			// 
			this.textBox_WIN.Location = new System.Drawing.Point(136, 240);
			this.textBox_WIN.Name = "textBox_WIN";
			this.textBox_WIN.Size = new System.Drawing.Size(336, 20);
			this.textBox_WIN.TabIndex = 10;
			this.textBox_WIN.Text = "";
			// 
			// textBox_TRU
			// 
			this.textBox_TRU.Location = new System.Drawing.Point(136, 200);
			this.textBox_TRU.Name = "textBox_TRU";
			this.textBox_TRU.Size = new System.Drawing.Size(336, 20);
			this.textBox_TRU.TabIndex = 9;
			this.textBox_TRU.Text = "";
			// 
			// textBox_SUN
			// 
			this.textBox_SUN.Location = new System.Drawing.Point(136, 152);
			this.textBox_SUN.Name = "textBox_SUN";
			this.textBox_SUN.Size = new System.Drawing.Size(336, 20);
			this.textBox_SUN.TabIndex = 8;
			this.textBox_SUN.Text = "";
			// 
			// textBox_HP
			// 
			this.textBox_HP.Location = new System.Drawing.Point(136, 72);
			this.textBox_HP.Name = "textBox_HP";
			this.textBox_HP.Size = new System.Drawing.Size(336, 20);
			this.textBox_HP.TabIndex = 7;
			this.textBox_HP.Text = "";
			// 
			// textBox_AIX
			// 
			this.textBox_AIX.Location = new System.Drawing.Point(136, 32);
			this.textBox_AIX.Name = "textBox_AIX";
			this.textBox_AIX.Size = new System.Drawing.Size(336, 20);
			this.textBox_AIX.TabIndex = 6;
			this.textBox_AIX.Text = "";
			// 
			// label_VMS
			// 
			this.label_VMS.Location = new System.Drawing.Point(24, 280);
			this.label_VMS.Name = "label_VMS";
			this.label_VMS.TabIndex = 5;
			this.label_VMS.Text = "VMS";
			// 
			// label_WIN
			// 
			this.label_WIN.Location = new System.Drawing.Point(24, 248);
			this.label_WIN.Name = "label_WIN";
			this.label_WIN.TabIndex = 4;
			this.label_WIN.Text = "Windows:";
			// 
			// label_TRU
			// 
			this.label_TRU.Location = new System.Drawing.Point(24, 208);
			this.label_TRU.Name = "label_TRU";
			this.label_TRU.TabIndex = 3;
			this.label_TRU.Text = "Tru64:";
			// 
			// label_SUN
			// 
			this.label_SUN.Location = new System.Drawing.Point(24, 160);
			this.label_SUN.Name = "label_SUN";
			this.label_SUN.TabIndex = 2;
			this.label_SUN.Text = "Solaris:";
			// 
			// label_HP
			// 
			this.label_HP.Location = new System.Drawing.Point(24, 80);
			this.label_HP.Name = "label_HP";
			this.label_HP.TabIndex = 1;
			this.label_HP.Text = "HP-UX:";
			// 
			// label_AIX
			// 
			this.label_AIX.Location = new System.Drawing.Point(24, 40);
			this.label_AIX.Name = "label_AIX";
			this.label_AIX.TabIndex = 0;
			this.label_AIX.Text = "IBM AIX:";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(408, -16);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(96, 11);
			this.button1.TabIndex = 3;
			this.button1.Text = "button1";
			// 
			// button_OK
			// 
			this.button_OK.Location = new System.Drawing.Point(312, 376);
			this.button_OK.Name = "button_OK";
			this.button_OK.TabIndex = 1;
			this.button_OK.Text = "Ok";
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			// 
			// button_CANCEL
			// 
			this.button_CANCEL.Location = new System.Drawing.Point(416, 376);
			this.button_CANCEL.Name = "button_CANCEL";
			this.button_CANCEL.TabIndex = 2;
			this.button_CANCEL.Text = "Cancel";
			this.button_CANCEL.Click += new System.EventHandler(this.button_CANCEL_Click);
			// 
			// button_ROOT
			// 
			this.button_ROOT.Location = new System.Drawing.Point(416, 16);
			this.button_ROOT.Name = "button_ROOT";
			this.button_ROOT.Size = new System.Drawing.Size(80, 24);
			this.button_ROOT.TabIndex = 3;
			this.button_ROOT.Text = "Select Root...";
			this.button_ROOT.Click += new System.EventHandler(this.button_ROOT_Click);
			// 
			// textBox_ROOT
			// 
			this.textBox_ROOT.Location = new System.Drawing.Point(24, 16);
			this.textBox_ROOT.Name = "textBox_ROOT";
			this.textBox_ROOT.Size = new System.Drawing.Size(360, 20);
			this.textBox_ROOT.TabIndex = 4;
			this.textBox_ROOT.Text = "";
			// 
			// UpdateKitsForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(656, 414);
			this.Controls.Add(this.textBox_ROOT);
			this.Controls.Add(this.button_ROOT);
			this.Controls.Add(this.button_CANCEL);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.groupBox_KITS);
			this.Name = "UpdateKitsForm";
			this.Text = "Update Kit Selection";
			this.groupBox_KITS.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void groupBox_KITS_Enter(object sender, System.EventArgs e)
		{

		}
		
		/// <summary>
		/// For each platform this builds path plus a backslash plus a fixed kit name. For example,
		/// "C:\kits" gives "C:\kits\finditagent_update_aix.tar". If FileInfo reports no such file,
		/// the box is cleared, so a missing kit shows as empty rather than as a path that does not
		/// exist. Windows and VMS look for .zip files, the others for .tar.
		/// </summary>
		private void setup(string path)
		{
			// set the text box here
			textBox_ROOT.Text = path;
			// Keeps kit_root in step with the box, since setup is also called from Select Root.
			kit_root = path;

			textBox_AIX.Text = path+"\\finditagent_update_aix.tar";
			FileInfo ff_aix = new FileInfo(textBox_AIX.Text);
			if(!ff_aix.Exists)
			{
				textBox_AIX.Text = "";
			}
			ff_aix = null;

			textBox_HP.Text = path+"\\finditagent_update_hp.tar";
			FileInfo ff_hp = new FileInfo(textBox_HP.Text);
			if(!ff_hp.Exists)
			{
				textBox_HP.Text = "";
			}
			ff_hp = null;

			textBox_SUN.Text = path+"\\finditagent_update_sun.tar";
			FileInfo ff_sun = new FileInfo(textBox_SUN.Text);
			if(!ff_sun.Exists)
			{
				textBox_SUN.Text = "";
			}
			ff_sun = null;
			
			textBox_TRU.Text = path+"\\finditagent_update_tru.tar";
			FileInfo ff_tru = new FileInfo(textBox_TRU.Text);
			if(!ff_tru.Exists)
			{
				textBox_TRU.Text = "";
			}
			ff_tru = null;

			textBox_LINUX.Text = path + "\\finditagent_update_linux.tar";
			FileInfo ff_linux = new FileInfo(textBox_LINUX.Text);
			if(!ff_linux.Exists)
			{
				textBox_LINUX.Text = "";
			}
			ff_linux = null;

			textBox_WIN.Text = path+"\\finditagent_update_windows.zip";
			FileInfo ff_windows=new FileInfo(textBox_WIN.Text);
			if(!ff_windows.Exists)
			{
				textBox_WIN.Text = "";
			}
			ff_windows=null;

			textBox_VMS.Text = path+"\\finditagent_update_vms.zip";
			FileInfo ff_vms = new FileInfo(textBox_VMS.Text);
			if(!ff_vms.Exists)
			{
				textBox_VMS.Text = "";
			}
			ff_vms=null;

			// Must come after all seven existence checks so the kit_ fields copy the final,
			// possibly cleared, box contents.
			set_kits();
		}

		/// <summary>
		/// Public so a caller can resync the fields from the boxes. It overwrites every kit_ field
		/// with the current box text, so any edits typed into a box win over an earlier Browse
		/// choice.
		/// </summary>
		public void set_kits()
		{
			kit_linux = textBox_LINUX.Text;
			kit_hp = textBox_HP.Text;
			kit_sun = textBox_SUN.Text;
			kit_aix = textBox_AIX.Text;
			kit_tru64 = textBox_TRU.Text;
			kit_vms = textBox_VMS.Text;
			kit_windows = textBox_WIN.Text;
		}

		/// <summary>
		/// All seven Browse handlers follow this shape. The filter string alternates label and
		/// pattern separated by '|', giving a tar-only choice and an all-files choice. If the
		/// dialog is cancelled, the box and field stay as they were.
		/// </summary>
		private void button_AIX_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();
			opendlg.Title = "Select AIX Update File";
			opendlg.InitialDirectory = initial_directory;
			opendlg.Filter = "Tar Files (*.tar) |*.tar| All Files (*.*)| *.*" ;
			if(opendlg.ShowDialog() == DialogResult.OK) 
			{
				string path = opendlg.FileName;
				Console.WriteLine("AIX Update: " + path);
				textBox_AIX.Text = path;
				kit_aix = path;
			}
		}

		private void button_HP_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();
			opendlg.Title = "Select HP-UX Update File";
			opendlg.InitialDirectory = initial_directory;
			opendlg.Filter = "Tar Files (*.tar) |*.tar| All Files (*.*)| *.*" ;
			if(opendlg.ShowDialog() == DialogResult.OK) 
			{
				string path = opendlg.FileName;
				Console.WriteLine("HP-UX Update: " + path);
				textBox_HP.Text = path;
				kit_hp = path;
			}

		}

		private void button_SUN_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();
			opendlg.Title = "Select SUN Update File";
			opendlg.InitialDirectory = initial_directory;
			opendlg.Filter = "Tar Files (*.tar) |*.tar| All Files (*.*)| *.*" ;
			if(opendlg.ShowDialog() == DialogResult.OK) 
			{
				string path = opendlg.FileName;
				Console.WriteLine("SUN Update: " + path);
				textBox_SUN.Text = path;
				kit_sun = path;
			}

		}

		private void button_TRU_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();
			opendlg.Title = "Select TRU64 Update File";
			opendlg.InitialDirectory = initial_directory;
			opendlg.Filter = "Tar Files (*.tar) |*.tar| All Files (*.*)| *.*" ;
			if(opendlg.ShowDialog() == DialogResult.OK) 
			{
				string path = opendlg.FileName;
				Console.WriteLine("TRU64 Update: " + path);
				textBox_TRU.Text = path;
				kit_tru64 = path;
			}

		}

		private void button_WIN_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();
			opendlg.Title = "Select Windows Update File";
			opendlg.InitialDirectory = initial_directory;
			opendlg.Filter = "Zip Files (*.zip) |*.zip| All Files (*.*)| *.*" ;
			if(opendlg.ShowDialog() == DialogResult.OK) 
			{
				string path = opendlg.FileName;
				Console.WriteLine("WIN Update: " + path);
				textBox_WIN.Text = path;
				kit_windows = path;
			}

		}

		private void button_VMS_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();
			opendlg.Title = "Select VMS Update File";
			opendlg.InitialDirectory = initial_directory;
			opendlg.Filter = "Zip Files (*.zip) |*.zip| All Files (*.*)| *.*" ;
			if(opendlg.ShowDialog() == DialogResult.OK) 
			{
				string path = opendlg.FileName;
				Console.WriteLine("VMS Update: " + path);
				textBox_VMS.Text = path;
				kit_vms = path;
			}

		}

		private void button_LINUX_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog opendlg = new OpenFileDialog();
			opendlg.Title = "Select Linux Update File";
			opendlg.InitialDirectory = initial_directory;
			opendlg.Filter = "Tar Files (*.tar) |*.tar| All Files (*.*)| *.*" ;
			if(opendlg.ShowDialog() == DialogResult.OK) 
			{
				string path = opendlg.FileName;
				Console.WriteLine("Linux Update: " + path);
				textBox_LINUX.Text = path;
				kit_linux = path;
			}

		}		

		/// <summary>
		/// return_value is a plain field, so assigning it after Dispose still leaves it readable
		/// through the form reference.
		/// </summary>
		private void button_OK_Click(object sender, System.EventArgs e)
		{
			Dispose(true);
			return_value = 1;
		}

		/// <summary>
		/// The kit_ fields keep their last values on Cancel, so only return_value tells the two
		/// outcomes apart.
		/// </summary>
		private void button_CANCEL_Click(object sender, System.EventArgs e)
		{
			Dispose(true);
			return_value = 0;
		}

		/// <summary>
		/// Shows the wait cursor while the folder picker opens and restores it whether or not a
		/// folder is chosen. On OK, setup replaces every box, including paths picked with Browse,
		/// with whatever kits exist in the new root.
		/// </summary>
		private void button_ROOT_Click(object sender, System.EventArgs e)
		{
			Cursor oldcursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			FolderSelect fbrowse = new FolderSelect();
			if(fbrowse.ShowDialog() == DialogResult.OK)
			{
				textBox_ROOT.Text = fbrowse.fullPath;
				setup(textBox_ROOT.Text);
				kit_root = textBox_ROOT.Text;
			}
			Cursor.Current = oldcursor;
		}
	}
}

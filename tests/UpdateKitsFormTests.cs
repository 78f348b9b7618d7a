using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AutoUpdate;
using Xunit;

namespace AutoUpdate.Tests
{
	public class UpdateKitsFormTests
	{
		static string MakeRoot(params string[] kits)
		{
			string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(root);
			foreach (string kit in kits)
				File.WriteAllText(Path.Combine(root, kit), kit);
			return root;
		}

		static Control Find(Control parent, Func<Control, bool> match)
		{
			foreach (Control c in parent.Controls)
			{
				if (match(c))
					return c;
				Control inner = Find(c, match);
				if (inner != null)
					return inner;
			}
			return null;
		}

		static void Click(Control parent, string text)
		{
			((Button)Find(parent, c => c is Button && c.Text == text)).PerformClick();
		}

		/* Shows the form modally; each step runs in turn from the message loop, a nested dialog
		 * that a step opens included. The last step should close the form; if it does not, the
		 * form is closed here, so that a broken job fails its test instead of hanging. */
		static void ShowAndRun(UpdateKitsForm form, params Action<Form>[] steps)
		{
			int next = 0;
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += delegate
			{
				if (next >= steps.Length)
				{
					timer.Stop();
					form.Close();
					return;
				}
				/* Posted, so that a step that opens a dialog does not hold up the timer. */
				Form top = Application.OpenForms.Cast<Form>().Last();
				Action<Form> step = steps[next++];
				top.BeginInvoke((MethodInvoker)delegate { step(top); });
			};
			timer.Start();
			form.ShowDialog();
			timer.Stop();
		}

		[Fact]
		public void Finds_the_kits_under_the_root_and_Ok_or_Cancel_sets_return_value()
		{
			string root = MakeRoot("finditagent_update_aix.tar", "finditagent_update_linux.tar", "finditagent_update_windows.zip");
			UpdateKitsForm form = new UpdateKitsForm(root);
			Assert.Equal(root + "\\finditagent_update_aix.tar", form.kit_aix);
			Assert.Equal(root + "\\finditagent_update_linux.tar", form.kit_linux);
			Assert.Equal(root + "\\finditagent_update_windows.zip", form.kit_windows);
			Assert.Equal(new[] { "", "", "", "" }, new[] { form.kit_hp, form.kit_sun, form.kit_tru64, form.kit_vms });
			Assert.Equal(root, form.kit_root);
			ShowAndRun(form, top => Click(top, "Ok"));
			Assert.Equal(1, form.return_value);

			form = new UpdateKitsForm(root);
			ShowAndRun(form, top => Click(top, "Cancel"));
			Assert.Equal(0, form.return_value);
		}

		[Fact]
		public void Select_Root_refills_the_kits_from_the_chosen_folder()
		{
			string other = MakeRoot("finditagent_update_sun.tar", "finditagent_update_vms.zip");
			UpdateKitsForm form = new UpdateKitsForm(MakeRoot("finditagent_update_aix.tar"));
			ShowAndRun(form,
				top => Click(top, "Select Root..."),
				dialog =>
				{
					/* The folder dialog is the one that the form's FolderSelect opened. */
					FolderBrowserDialog browser = dialog.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
						.Select(f => f.GetValue(dialog)).OfType<FolderBrowserDialog>().First();
					browser.SelectedPath = other;
					Click(dialog, "OK");
				},
				top => Click(top, "Ok"));
			Assert.Equal(other, form.kit_root);
			Assert.Equal("", form.kit_aix);
			Assert.Equal(other + "\\finditagent_update_sun.tar", form.kit_sun);
			Assert.Equal(other + "\\finditagent_update_vms.zip", form.kit_vms);
		}

		[Fact]
		public void Browse_sets_that_platforms_kit_to_the_chosen_file()
		{
			string chosen = Path.Combine(MakeRoot("hp_kit.tar"), "hp_kit.tar");
			UpdateKitsForm form = new UpdateKitsForm(MakeRoot());
			ShowAndRun(form,
				top => ((Button)Find(top, c => c.Name == "button_HP")).PerformClick(),
				dialog =>
				{
					Find(dialog, c => c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown).Text = chosen;
					Click(dialog, "Open");
				},
				top => Click(top, "Ok"));
			Assert.Equal(chosen, form.kit_hp);
			Assert.Equal("", form.kit_linux);
		}
	}
}

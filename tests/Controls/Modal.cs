using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Firestreamer.Tests.Controls
{
	/// <summary>
	/// Answers the next modal form (message box, dialog) as the user would, from the message loop that shows it.
	/// </summary>
	public static class Modal
	{
		public static void Answer(Action<Form> answer)
		{
			List<Form> open = Application.OpenForms.Cast<Form>().ToList();
			Timer timer = new Timer { Interval = 50 };
			DateTime end = DateTime.Now.AddSeconds(10);
			timer.Tick += (sender, e) =>
			{
				// An answer left by a test that failed before its form opened does not answer a later test's form.
				if(DateTime.Now > end)
					timer.Dispose();
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !open.Contains(f) && f.Visible);
				if(form == null || DateTime.Now > end)
					return;
				timer.Dispose();
				answer(form);
			};
			timer.Start();
		}

		/// <summary>Answers the next form by clicking its button with the given text (mnemonic ampersands ignored).</summary>
		/// The message of a message box is added to the list, if one is given.
		public static void Click(string button, List<string> messages = null)
		{
			Answer(form =>
			{
				if(messages != null)
					messages.Add(Message(form));
				All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();
			});
		}

		/// <summary>The text of a message box (Mono's message box draws it, so it is no control's Text).</summary>
		public static string Message(Form form)
		{
			FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return field == null ? null : (string)field.GetValue(form);
		}

		public static IEnumerable<Control> All(Control parent)
		{
			foreach(Control control in parent.Controls)
			{
				yield return control;
				foreach(Control child in All(control))
					yield return child;
			}
		}

		/// <summary>Answers the next Open/Save file dialog (Mono's own form) by typing the path (or a name in the folder
		/// it shows) in its file name box and clicking its Open/Save button.</summary>
		public static void File(string path)
		{
			Answer(form =>
			{
				All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				((Button)form.AcceptButton).PerformClick();
			});
		}

		/// <summary>
		/// Mono's file dialog opens on its "Desktop" when its last folder (kept in ~/.mono/mwf_config) is gone, as a
		/// test's folder is once the test ends; without a desktop folder a typed path then ends in a "does not exist"
		/// box instead of opening.
		/// </summary>
		static Modal()
		{
			System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
		}
	}
}

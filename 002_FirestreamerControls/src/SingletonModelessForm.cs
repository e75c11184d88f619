using System;
using System.Windows.Forms;
using System.Collections.Generic;
using CalnoVan;

namespace Firestreamer.Controls
{
	/// <summary>
	/// Singleton class for modeless forms.
	/// </summary>
	public class SingletonModelessForm : Form
	{
		/// <summary>
		/// Activates an existing modeless instance of the specified form type.
		/// </summary>
		/// <param name="type">Form type to get.</param>
		/// <returns>Whether an existing instance was found and activated.</returns>
		public static bool ActivateExistingInstance(Type type)
		{
			// Instances are keyed by runtime type, so at most one is registered per concrete form
			// type.
			SingletonModelessForm form;
			lock (ActiveInstances)
			{
				if (!ActiveInstances.TryGetValue(type, out form))
				{
					return false;
				}
			}
			// The window is activated outside the lock, so the lock is not held while the form
			// comes to the front.
			form.Activate();
			return true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			lock (ActiveInstances)
			{
				// The form registers at load, so an instance that is created but not yet shown is
				// not found.
				ActiveInstances[GetType()] = this;
			}
			
			if (StartPosition == FormStartPosition.CenterParent)
			{
				UIUtl.Center(this);
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			lock (ActiveInstances)
			{
				// After unregistering, ActivateExistingInstance returns false for this type until
				// another instance loads.
				ActiveInstances.Remove(GetType());
			}
			// Focus returns to the parent or owner window; a null handle means there is none.
			IntPtr parentOrOwner = Win32Api.GetParentOrOwner(Handle);
			if (!parentOrOwner.IsNull())
			{
				Win32Api.SetForegroundWindow(parentOrOwner);
			}
		}

		/// <summary>
		/// Close handler that buttons can attach to their Click event.
		/// </summary>
		protected void CloseFormOnButtonClick(object sender, EventArgs e)
		{
			Close();
		}		

		static readonly Dictionary<Type, SingletonModelessForm> ActiveInstances = new Dictionary<Type, SingletonModelessForm>();		

	} // SingletonModelessForm

} // Firestreamer.Controls

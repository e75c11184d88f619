// Stands in for the access-control editor dialog of aclui.dll (see EditSecurity in
// NativeMethods.Security.cs). A plain dialog: it reads the object, its access rights and its
// descriptor through ISecurityInformation as the real editor does, lists the DACL entries, lets
// the user change, add and remove entries or reset to the default descriptor, and hands the
// result back through SetSecurity.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

using Brirerel;

namespace CalnoVan.Win32
{
    internal sealed class AclEditorForm : Form
    {
        private const int PermissionsPage = 0;

        private sealed class Entry
        {
            public SecurityIdentifier Sid;
            public string Name;
            public AceQualifier Qualifier;
            public AceFlags Flags;
            public int Mask;

            public override string ToString()
            {
                // An ACE that denies access becomes its own list item, marked "(deny)", with its
                // own rights; the aclui permissions page instead shows one row per account, with
                // Allow and Deny check columns for each right.
                return Qualifier == AceQualifier.AccessDenied ? Name + " (deny)" : Name;
            }
        }

        private readonly ISecurityInformation m_Psi;
        private SIObjectInfoFlags m_Flags;
        private SI_ACCESS[] m_Access = new SI_ACCESS[0];
        private string[] m_AccessNames = new string[0];
        private int m_DefaultMask;
        private RawSecurityDescriptor m_SecurityDescriptor;
        private bool m_Updating;

        private readonly Panel m_Page = new Panel();
        private readonly ListBox m_Entries = new ListBox();
        private readonly TextBox m_AccountName = new TextBox();
        private readonly Label m_RightsLabel = new Label();
        private readonly CheckedListBox m_Rights = new CheckedListBox();
        private readonly Button m_Default = new Button();

        public AclEditorForm(ISecurityInformation psi)
        {
            m_Psi = psi;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 440);

            // The page is the window handed to PropertySheetPageCallback; its parent is the sheet.
            m_Page.SetBounds(0, 0, 420, 395);
            Controls.Add(m_Page);
            AddLabel("Group or user names:", 8);
            m_Entries.SetBounds(8, 32, 404, 120);
            m_Entries.SelectedIndexChanged += delegate { ShowRights(); };
            m_Page.Controls.Add(m_Entries);
            m_AccountName.SetBounds(8, 162, 236, 26);
            m_Page.Controls.Add(m_AccountName);
            AddButton(m_Page, "Add", 252, 160, Add_Click);
            AddButton(m_Page, "Remove", 332, 160, Remove_Click);
            m_RightsLabel.SetBounds(8, 196, 404, 22);
            m_Page.Controls.Add(m_RightsLabel);
            m_Rights.SetBounds(8, 220, 404, 120);
            m_Rights.CheckOnClick = true;
            m_Rights.ItemCheck += Rights_ItemCheck;
            m_Page.Controls.Add(m_Rights);
            m_Default.Text = "Default";
            m_Default.SetBounds(8, 352, 100, 30);
            m_Default.Click += delegate { ReadSecurity(true); };
            m_Page.Controls.Add(m_Default);
            // The dialog has only OK and Cancel, and a single page with no Advanced button; the
            // aclui property sheet also has an Apply button, and shows an Advanced button when the
            // object information asks for one.
            AddButton(this, "OK", 252, 402, Ok_Click);
            CancelButton = AddButton(this, "Cancel", 332, 402, delegate { DialogResult = DialogResult.Cancel; });
        }

        private void AddLabel(string text, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(8, top, 404, 22);
            m_Page.Controls.Add(label);
        }

        private static Button AddButton(Control parent, string text, int left, int top, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(left, top, 80, 30);
            button.Click += click;
            parent.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Reads the object information, the access rights and the current descriptor. False when
        /// the descriptor cannot be read (the user has been told).
        /// </summary>
        internal bool ReadObject()
        {
            IntPtr info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SI_OBJECT_INFO)));
            try
            {
                Marshal.StructureToPtr(new SI_OBJECT_INFO(), info, false);
                m_Psi.GetObjectInformation(info);
                SI_OBJECT_INFO objectInfo = (SI_OBJECT_INFO)Marshal.PtrToStructure(info, typeof(SI_OBJECT_INFO));
                m_Flags = objectInfo.Flags;
                Text = "Permissions for " + Marshal.PtrToStringUni(objectInfo.ObjectName);
            }
            finally
            {
                Marshal.FreeHGlobal(info);
            }
            m_Default.Visible = (m_Flags & SIObjectInfoFlags.Reset) != 0;

            // The array stays owned by the callee.
            IntPtr access;
            int count, defaultAccess;
            m_Psi.GetAccessRights(IntPtr.Zero, (int)SIObjectInfoFlags.EditPerms, out access, out count, out defaultAccess);
            int size = Marshal.SizeOf(typeof(SI_ACCESS));
            m_Access = new SI_ACCESS[count];
            m_AccessNames = new string[count];
            for (int n = 0; n < count; ++n)
            {
                m_Access[n] = (SI_ACCESS)Marshal.PtrToStructure(new IntPtr(access.ToInt64() + n * size), typeof(SI_ACCESS));
                m_AccessNames[n] = Marshal.PtrToStringUni(m_Access[n].Name);
                // The basic page lists the general rights only.
                if ((m_Access[n].Flags & SIAccessFlags.General) != 0)
                    m_Rights.Items.Add(m_AccessNames[n]);
            }
            if (defaultAccess >= 0 && defaultAccess < count)
                m_DefaultMask = m_Access[defaultAccess].Mask;
            return ReadSecurity(false);
        }

        private unsafe bool ReadSecurity(bool defaultSecurityDescriptor)
        {
            IntPtr securityDescriptor;
            try
            {
                m_Psi.GetSecurity(SecurityInformation.DaclSecurityInformation, out securityDescriptor, defaultSecurityDescriptor);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to read the permissions.\r\n\r\n" + ex.Message, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            try
            {
                m_SecurityDescriptor = NativeMethods.ReadSecurityDescriptor(securityDescriptor);
            }
            finally
            {
                NativeMethods.LocalFree(securityDescriptor);
            }
            m_Entries.Items.Clear();
            if (m_SecurityDescriptor.DiscretionaryAcl != null)
            {
                foreach (GenericAce ace in m_SecurityDescriptor.DiscretionaryAcl)
                {
                    QualifiedAce qualifiedAce = ace as QualifiedAce;
                    if (qualifiedAce == null)
                        continue;
                    Entry entry = new Entry();
                    entry.Sid = qualifiedAce.SecurityIdentifier;
                    entry.Name = AccountName(entry.Sid);
                    entry.Qualifier = qualifiedAce.AceQualifier;
                    entry.Flags = qualifiedAce.AceFlags;
                    // Generic rights in the entries are shown as the specific rights they stand for.
                    int mask = qualifiedAce.AccessMask;
                    byte aceFlags = (byte)entry.Flags;
                    m_Psi.MapGeneric(IntPtr.Zero, new IntPtr(&aceFlags), ref mask);
                    entry.Mask = mask;
                    m_Entries.Items.Add(entry);
                }
            }
            if (m_Entries.Items.Count > 0)
                m_Entries.SelectedIndex = 0;
            ShowRights();
            return true;
        }

        private static string AccountName(SecurityIdentifier sid)
        {
            try
            {
                return sid.Translate(typeof(NTAccount)).Value;
            }
            catch (IdentityNotMappedException)
            {
                return sid.Value;
            }
        }

        /// <summary>
        /// Accepts a SID string, an SDDL alias (BA, BU, WD, ...) or an account name.
        /// </summary>
        private static SecurityIdentifier ResolveAccount(string name)
        {
            try
            {
                return new SecurityIdentifier(name);
            }
            catch (ArgumentException)
            {
                return (SecurityIdentifier)new NTAccount(name).Translate(typeof(SecurityIdentifier));
            }
        }

        private Entry SelectedEntry
        {
            get { return m_Entries.SelectedItem as Entry; }
        }

        private void ShowRights()
        {
            Entry entry = SelectedEntry;
            m_Rights.Enabled = entry != null;
            m_RightsLabel.Text = entry == null ? "Permissions:" : "Permissions for " + entry + ":";
            m_Updating = true;
            int item = 0;
            for (int n = 0; n < m_Access.Length; ++n)
            {
                if ((m_Access[n].Flags & SIAccessFlags.General) == 0)
                    continue;
                m_Rights.SetItemChecked(item++, entry != null && (entry.Mask & m_Access[n].Mask) == m_Access[n].Mask);
            }
            m_Updating = false;
        }

        private void Rights_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            Entry entry = SelectedEntry;
            if (m_Updating || entry == null)
                return;
            int mask = AccessMaskOfItem(e.Index);
            if (e.NewValue == CheckState.Checked)
                entry.Mask |= mask;
            else
                entry.Mask &= ~mask;
            // As in the real editor, clearing a right keeps the checked rights that do not include
            // it (clearing Full Control leaves Standard Use).
            for (int n = 0; n < m_Rights.Items.Count; ++n)
            {
                if (e.NewValue == CheckState.Unchecked && m_Rights.GetItemChecked(n) && (AccessMaskOfItem(n) & mask) != mask)
                    entry.Mask |= AccessMaskOfItem(n);
            }
            // The other rights follow the new mask; the clicked one takes e.NewValue.
            m_Updating = true;
            for (int n = 0; n < m_Rights.Items.Count; ++n)
            {
                if (n != e.Index)
                    m_Rights.SetItemChecked(n, (entry.Mask & AccessMaskOfItem(n)) == AccessMaskOfItem(n));
            }
            m_Updating = false;
        }

        private int AccessMaskOfItem(int item)
        {
            for (int n = 0; n < m_Access.Length; ++n)
            {
                if ((m_Access[n].Flags & SIAccessFlags.General) != 0 && item-- == 0)
                    return m_Access[n].Mask;
            }
            return 0;
        }

        private void Add_Click(object sender, EventArgs e)
        {
            SecurityIdentifier sid;
            try
            {
                // The account is typed into the text box and resolved from that text; the aclui
                // Add button opens the object picker dialog for selecting users or groups.
                sid = ResolveAccount(m_AccountName.Text.Trim());
            }
            catch (SystemException)
            {
                MessageBox.Show(this, "The account \"" + m_AccountName.Text.Trim() + "\" could not be found.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            foreach (Entry existing in m_Entries.Items)
            {
                if (existing.Sid == sid && existing.Qualifier == AceQualifier.AccessAllowed)
                {
                    m_Entries.SelectedItem = existing;
                    return;
                }
            }
            Entry entry = new Entry();
            entry.Sid = sid;
            entry.Name = AccountName(sid);
            entry.Qualifier = AceQualifier.AccessAllowed;
            entry.Mask = m_DefaultMask;
            m_Entries.SelectedIndex = m_Entries.Items.Add(entry);
            m_AccountName.Text = string.Empty;
        }

        private void Remove_Click(object sender, EventArgs e)
        {
            if (SelectedEntry != null)
                m_Entries.Items.Remove(SelectedEntry);
            ShowRights();
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // Entries left without rights are dropped, as the real editor does.
            RawAcl dacl = new RawAcl(GenericAcl.AclRevision, m_Entries.Items.Count);
            foreach (Entry entry in m_Entries.Items)
            {
                if (entry.Mask != 0)
                    dacl.InsertAce(dacl.Count, new CommonAce(entry.Flags, entry.Qualifier, entry.Mask, entry.Sid, false, null));
            }
            // The flag says that the binary form below is self-relative (Mono does not add it).
            RawSecurityDescriptor securityDescriptor = new RawSecurityDescriptor(
                ControlFlags.SelfRelative | ControlFlags.DiscretionaryAclPresent
                | (m_SecurityDescriptor.ControlFlags & ControlFlags.DiscretionaryAclProtected),
                null, null, null, dacl);
            byte[] binaryForm = new byte[securityDescriptor.BinaryLength];
            securityDescriptor.GetBinaryForm(binaryForm, 0);
            IntPtr nativeForm = Marshal.AllocHGlobal(binaryForm.Length);
            try
            {
                Marshal.Copy(binaryForm, 0, nativeForm, binaryForm.Length);
                m_Psi.SetSecurity(SecurityInformation.DaclSecurityInformation, nativeForm);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Unable to save the permissions.\r\n\r\n" + ex.Message, Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                Marshal.FreeHGlobal(nativeForm);
            }
            DialogResult = DialogResult.OK;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_Psi.PropertySheetPageCallback(m_Page.Handle, Pspcb.SIInitDialog, PermissionsPage);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_Psi.PropertySheetPageCallback(IntPtr.Zero, Pspcb.Release, PermissionsPage);
            base.OnFormClosed(e);
        }
    }
}

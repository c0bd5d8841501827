/*
 * Builds a fixed-size dialog whose rows depend on whether a user name is asked for, and when it
 * closes writes what was typed into the credentials object held by the prompt's arguments. The
 * public constructors only decide that: a general prompt asks for a user exactly when its
 * Credentials is UserPassCredentials, and a data-set prompt never does. The private constructor
 * lays the rows out from the top and places the buttons relative to the height it chose. The
 * arguments change only in OnFormClosed, after the dialog is dismissed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARRETRA.EG.DataAccess.Credentials.Forms
{
    /// <summary>
    /// Asks for the credentials of a resource: user name and password for a server, a password for a file, the
    /// password for a data set. OK puts them into the prompt's arguments, Cancel leaves them null.
    /// </summary>
    public class CredentialsDialog : Form
    {
        private readonly PromptEventArgs m_Args;
        private readonly TextBox m_User = new TextBox();
        private readonly TextBox m_Password = new TextBox();

        public CredentialsDialog(PromptEventArgs e)
            : this(e, e.Credentials is UserPassCredentials)
        {
        }

        /// <summary>
        /// A data-set prompt always gets the password-only layout, whatever type its Credentials
        /// has.
        /// </summary>
        public CredentialsDialog(DataSetPromptEventArgs e)
            : this(e, false)
        {
        }

        private CredentialsDialog(PromptEventArgs e, bool askUser)
        {
            m_Args = e;
            Text = "Credentials: " + e.Resource.ResourceName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // Each row takes 30 pixels, so 120 fits two rows and 90 fits one; the buttons at
            // Height - 36 land at y 84 with a user row and y 54 without, below the last text box
            // either way.
            ClientSize = new Size(320, askUser ? 120 : 90);

            int top = 12;
            if (askUser)
            {
                Controls.Add(new Label { Text = "User name:", Location = new Point(12, top + 3), AutoSize = true });
                m_User.Location = new Point(100, top);
                m_User.Width = 208;
                Controls.Add(m_User);
                top += 30;
            }
            Controls.Add(new Label { Text = "Password:", Location = new Point(12, top + 3), AutoSize = true });
            m_Password.Location = new Point(100, top);
            m_Password.Width = 208;
            m_Password.UseSystemPasswordChar = true;
            Controls.Add(m_Password);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(152, ClientSize.Height - 36) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, ClientSize.Height - 36) };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Any close other than OK, including Escape through CancelButton or the close box,
            // nulls the credentials.
            if (DialogResult != DialogResult.OK)
            {
                m_Args.Credentials = null;
                return;
            }
            // Only the first matching type is filled in, and a credentials object of any other
            // type is left as it was.
            var userPass = m_Args.Credentials as UserPassCredentials;
            var pass = m_Args.Credentials as PassCredentials;
            var dataSet = m_Args.Credentials as DataSetCredentials;
            if (userPass != null)
            {
                userPass.UserName = m_User.Text;
                userPass.Password = m_Password.Text;
            }
            else if (pass != null)
            {
                pass.Password = m_Password.Text;
            }
            else if (dataSet != null)
            {
                // A data set gets one password, so the same text goes to Alter, Read and Write
                // alike.
                dataSet.Alter = dataSet.Read = dataSet.Write = m_Password.Text;
            }
        }
    }
}

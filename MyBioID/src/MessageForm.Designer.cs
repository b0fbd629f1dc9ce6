using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class MessageForm{
  private void InitializeComponent(){
    components = new Container();
    messageLabel = new Label();
    SuspendLayout();
    messageLabel.Dock = DockStyle.Fill;
    messageLabel.TextAlign = ContentAlignment.MiddleCenter;
    messageLabel.Name = "messageLabel";
    ClientSize = new Size(360, 120);
    Controls.Add(messageLabel);
    FormBorderStyle = FormBorderStyle.FixedDialog;
    StartPosition = FormStartPosition.CenterParent;
    Name = "MessageForm";
    ResumeLayout(false);
  }
}

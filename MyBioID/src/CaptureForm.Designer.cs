using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

public sealed partial class CaptureForm{
  /// <summary>
  /// Creates every control the form declares and lays them out: three pages (tableLayoutPanel1,
  /// tableLayoutPanel10, tableLayoutPanel21), the first shown, each with its own panels, fields
  /// and buttons; the print button below them and the status strip at the bottom.
  /// </summary>
  private void InitializeComponent(){
    components = new Container();
    foreach (FieldInfo field in typeof(CaptureForm).GetFields(BindingFlags.Instance|BindingFlags.NonPublic|BindingFlags.DeclaredOnly)){
      if (typeof(Control).IsAssignableFrom(field.FieldType)||field.FieldType==typeof(ToolStripStatusLabel)||field.FieldType==typeof(PrintDialog)){
        field.SetValue(this,Activator.CreateInstance(field.FieldType));
      }
    }
    SuspendLayout();

    statusStrip.Items.Add(statusLabel);
    statusStrip.Dock = DockStyle.Bottom;
    button1.Text = "Print";
    button1.Dock = DockStyle.Bottom;
    button1.Click += new EventHandler(Button1_Click);
    label1.Dock = DockStyle.Top;
    pictureBox1.Dock = DockStyle.Left;
    pictureBox2.Dock = DockStyle.Right;

    // first page: the fields and photo, with the buttons below
    LayoutCells(tableLayoutPanel3,2,label2,textBox1,label3,textBox2,label4,textBox3,label5,textBox4,label6,textBox5,label7,textBox6,
      label8,textBox7,label9,textBox8,label10,textBox9,label11,textBox10,label12,textBox11);
    LayoutCells(tableLayoutPanel2,1,tableLayoutPanel3,label13);
    LayoutCells(tableLayoutPanel6,1,button2);
    LayoutCells(tableLayoutPanel7,1,button3);
    LayoutCells(tableLayoutPanel8,1,button4);
    LayoutCells(tableLayoutPanel9,1,button5);
    LayoutCells(tableLayoutPanel5,4,tableLayoutPanel6,tableLayoutPanel7,tableLayoutPanel8,tableLayoutPanel9);
    LayoutCells(tableLayoutPanel4,1,pictureBox3,tableLayoutPanel5);
    LayoutCells(tableLayoutPanel1,2,tableLayoutPanel2,tableLayoutPanel4);

    // second page: buttons and picture beside two groups of fields
    LayoutCells(tableLayoutPanel11,1,button6,button7,button8,button9,button10,pictureBox4);
    LayoutCells(tableLayoutPanel13,1,label14);
    LayoutCells(tableLayoutPanel16,1,label16,label17,label18,label19,label20,label21,label22,label23,label24);
    LayoutCells(tableLayoutPanel17,1,textBox12,textBox13,textBox14,textBox15,textBox16,textBox17,textBox18,textBox19,textBox20);
    LayoutCells(tableLayoutPanel15,2,tableLayoutPanel16,tableLayoutPanel17);
    LayoutCells(tableLayoutPanel14,1,label15,tableLayoutPanel15);
    LayoutCells(tableLayoutPanel19,1,label25,label26,label27,label28,label29,label30,label31,label32,label33,label34);
    LayoutCells(tableLayoutPanel20,1,textBox21,textBox22,textBox23,textBox24,textBox25,textBox26,textBox27,textBox28,textBox29,textBox30);
    LayoutCells(tableLayoutPanel18,2,tableLayoutPanel19,tableLayoutPanel20);
    LayoutCells(tableLayoutPanel12,1,tableLayoutPanel13,tableLayoutPanel14,tableLayoutPanel18);
    LayoutCells(tableLayoutPanel10,2,tableLayoutPanel11,tableLayoutPanel12);

    // third page: buttons and picture beside the pictures and fields
    LayoutCells(tableLayoutPanel22,1,button11,button12,button13,button14,button15,pictureBox5);
    LayoutCells(tableLayoutPanel24,2,label35,pictureBox6);
    LayoutCells(tableLayoutPanel28,1,label37,label38,label39,label40,label41,label42,label43,label44,label45,label46,label47);
    LayoutCells(tableLayoutPanel29,1,textBox31,textBox32,textBox33,textBox34,textBox35,textBox36,textBox37,textBox38,textBox39,textBox40,textBox41);
    LayoutCells(tableLayoutPanel27,2,tableLayoutPanel28,tableLayoutPanel29);
    LayoutCells(tableLayoutPanel26,3,pictureBox7,tableLayoutPanel27,pictureBox8);
    LayoutCells(tableLayoutPanel25,1,label36,tableLayoutPanel26);
    LayoutCells(tableLayoutPanel23,1,tableLayoutPanel24,tableLayoutPanel25);
    LayoutCells(tableLayoutPanel21,2,tableLayoutPanel22,tableLayoutPanel23);

    tableLayoutPanel10.Visible = false;
    tableLayoutPanel21.Visible = false;
    ClientSize = new Size(1024,720);
    Controls.Add(tableLayoutPanel1);
    Controls.Add(tableLayoutPanel10);
    Controls.Add(tableLayoutPanel21);
    Controls.Add(pictureBox1);
    Controls.Add(pictureBox2);
    Controls.Add(label1);
    Controls.Add(button1);
    Controls.Add(statusStrip);
    Name = "CaptureForm";
    ResumeLayout(false);
    PerformLayout();
  }

  /// <summary>
  /// Fills a table row by row with the given controls, in equal columns.
  /// </summary>
  private static void LayoutCells(TableLayoutPanel panel,int columns,params Control[] cells){
    panel.ColumnCount = columns;
    panel.RowCount = (cells.Length+columns-1)/columns;
    for (int i = 0; i<columns;i++){
      panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100f/columns));
    }
    for (int i = 0; i<panel.RowCount;i++){
      panel.RowStyles.Add(new RowStyle(SizeType.Percent,100f/panel.RowCount));
    }
    foreach (Control cell in cells){
      cell.Dock = DockStyle.Fill;
      panel.Controls.Add(cell);
    }
  }

  /// <summary>
  /// The page that is shown: the first of the three that is visible.
  /// </summary>
  private Control ShownPage(){
    foreach (Control page in new Control[]{tableLayoutPanel1,tableLayoutPanel10,tableLayoutPanel21}){
      if (page.Visible){
        return page;
      }
    }
    return tableLayoutPanel1;
  }

  private void Button1_Click(object sender,EventArgs e){
    printDialog.Document = printDocument;
    if (printDialog.ShowDialog(this)==DialogResult.OK){
      printDocument.Print();
    }
  }

  /// <summary>
  /// Draws a control and, on top of it, its children.
  /// </summary>
  private static void Draw(Control control,Graphics g,Point at){
    if (!control.Visible||control.Width<=0||control.Height<=0){
      return;
    }
    using (Bitmap image = new Bitmap(control.Width,control.Height)){
      control.DrawToBitmap(image,new Rectangle(Point.Empty,image.Size));
      g.DrawImage(image,at);
    }
    for (int i = control.Controls.Count-1; i>=0;i--){
      Control child = control.Controls[i];
      Draw(child,g,new Point(at.X+child.Left,at.Y+child.Top));
    }
  }

  /// <summary>
  /// Prints the page that is shown, scaled into the margins.
  /// </summary>
  private void PrintDocument_PrintPage(object sender,PrintPageEventArgs e){
    Control page = ShownPage();
    using (Bitmap image = new Bitmap(Math.Max(1,page.Width),Math.Max(1,page.Height)))
    using (Graphics g = Graphics.FromImage(image)){
      Draw(page,g,Point.Empty);
      Rectangle area = e.MarginBounds;
      float scale = Math.Min((float)area.Width/image.Width,(float)area.Height/image.Height);
      e.Graphics.DrawImage(image,area.X,area.Y,image.Width*scale,image.Height*scale);
    }
    e.HasMorePages = false;
  }
}

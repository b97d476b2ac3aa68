/*
 * Edits an annotation that appears as a borderless text box on a panel borrowed from the owning
 * Form1, together with a margin flag, and keeps both in init.xml in the program's folder. The
 * constructor reads the first /Configuration/UI element to preset the check box, the position
 * buttons, the text and the font. Apply, which OK also runs, replaces any control named "annotate"
 * on that panel with a new one placed according to the checked position button. OK then writes the
 * UI settings back into init.xml and closes. Cancel undoes an unsaved margin change and, unless OK
 * has been pressed in this process, removes the annotation again; the static panelIsDirty and
 * useMargins outlive each form instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace simpleViewer
{
    /// <summary>
    /// Designer code shows it without a border and TopMost, so it stays above the parent window
    /// while open.
    /// </summary>
    public class Form3 : Form
    { static bool panelIsDirty;
        /// <summary>
        /// Static, so its value outlives the form; the constructor resets it to false and
        /// chkMargin_CheckedChanged keeps it equal to the check box after that.
        /// </summary>
        public static bool useMargins { get; set; }
        public Form1 parent;
        /// <summary>
        /// The panel obtained from the parent; Apply, OK and Cancel add and remove the "annotate"
        /// text box in its Controls, and its size decides where the text lands.
        /// </summary>
        Panel panel;
        List<object> cList;
        bool firstInstance=true;
        Form1 form1;
        /// <summary>
        /// True while the check box differs from its state when the form was loaded; Cancel uses it
        /// to flip the box back.
        /// </summary>
        bool marginsAreDirty=false;
        /// <summary>
        /// Whether init.xml asked for margins, so the change handler can compare the box against
        /// the loaded value.
        /// </summary>
        bool initMargins=false;

        public Form3(Form1 par)
        {
            parent = par;
            // Must run first, because the settings below write to designer-created controls, and
            // setting Checked fires their CheckedChanged handlers.
            InitializeComponent();
            panel = parent.returnPanel();

            string startupPath = Application.StartupPath;
            XmlDocument xDoc = new XmlDocument();
            // A missing or malformed file throws here, so the form is never built.
            xDoc.Load(Path.Combine(startupPath, "init.xml"));

            // Picks only the first UI element; if there is none, xml is null and the HasChildNodes
            // test below throws.
            XmlNode xml = xDoc.DocumentElement.SelectSingleNode("(/Configuration/UI)[1]");
            // Reset before reading, because setting chkMargin.Checked to false while it is already
            // unchecked raises no CheckedChanged event, which would leave a value from an earlier
            // instance.
            useMargins = false;
            if (xml.HasChildNodes)
            {
                // Children are matched by substring of their name, so any element whose name
                // contains "text" or "margins" is read as that setting, and later matches override
                // earlier ones.
                foreach (XmlNode node in xml.ChildNodes)
                {
                    string nodeName = node.Name;
                    string nodeInnerText = node.InnerText;
                    if (nodeName.Contains("margins"))
                    {
                        // Any value containing "0", such as "0" or "10", means no margins;
                        // everything else, including an empty value, turns them on.
                        if (nodeInnerText.Contains("0"))
                        {
                            chkMargin.Checked = false;
                        }
                        else
                        {
                            // Set before Checked, so chkMargin_CheckedChanged sees the box
                            // matching the loaded value and leaves marginsAreDirty false.
                            initMargins = true;
                            chkMargin.Checked = true;
                        }
                    }
                    if (nodeName.Contains("radiobuttonstart"))
                    {
                        // Each code is tested separately, and checking one button clears the
                        // others in groupBox1, so the last match wins; with no match the designer
                        // default rdoUC stays checked.
                        if (nodeInnerText.Contains("ul"))
                        {
                            rdoUL.Checked = true;
                        }
                        if (nodeInnerText.Contains("uc"))
                        {
                            rdoUC.Checked = true;
                        }
                        if (nodeInnerText.Contains("ur"))
                        {
                            rdoUR.Checked = true;
                        }
                        if (nodeInnerText.Contains("cr"))
                        {
                            rdoCR.Checked = true;
                        }
                        if (nodeInnerText.Contains("lr"))
                        {
                            rdoLR.Checked = true;
                        }
                        if (nodeInnerText.Contains("lc"))
                        {
                            rdoLC.Checked = true;
                        }
                        if (nodeInnerText.Contains("ll"))
                        {
                            rdoLL.Checked = true;
                        }
                        if (nodeInnerText.Contains("cl"))
                        {
                            rdoCL.Checked = true;
                        }
                        if (nodeInnerText.Contains("cc"))
                        {
                            rdoCC.Checked = true;
                        }
                    }
                    if (nodeName.Contains("text"))
                    {
                        txtAnnotate.Text = nodeInnerText;
                    }
                    if (nodeName.Contains("fontname"))
                    {
                        if (nodeInnerText.Length > 0)
                        {
                            // Builds a 12 point regular font, and fontsize and fontstyle are
                            // applied on top of it, so they must follow fontname in the file or
                            // the size falls back to 12.
                            Font fnt = new Font(nodeInnerText, 12);
                            txtAnnotate.Font = fnt;
                        }
                    }
                    if (nodeName.Contains("fontsize"))
                    {
                        if (nodeInnerText.Length > 0)
                        {
                            // Keeps the family but resets the style to Regular; float.Parse uses
                            // the current culture, as does the Font.Size.ToString() that OK
                            // writes, and a non-number throws.
                            Font fnt = new Font(txtAnnotate.Font.FontFamily, float.Parse(nodeInnerText), FontStyle.Regular);
                            txtAnnotate.Font = fnt;
                        }
                    }
                    if (nodeName.Contains("fontstyle"))
                    {
                        if (nodeInnerText.Length > 0)
                        {
                            // Compared in lower case, so the words buttonOK writes
                            // (Font.Style.ToString()) match too; the size stays as read.
                            string fStyle = nodeInnerText.ToLowerInvariant();
                            // Only the single words regular, italic and bold are recognized; a
                            // combined value such as "Bold, Italic" matches none of them and
                            // leaves the font as the earlier elements set it.
                            if (fStyle == "regular")
                            {
                                Font fnt = new Font(txtAnnotate.Font.FontFamily, txtAnnotate.Font.Size, FontStyle.Regular);
                                txtAnnotate.Font = fnt;
                            }
                            if (fStyle == "italic")
                            {
                                Font fnt = new Font(txtAnnotate.Font.FontFamily, txtAnnotate.Font.Size, FontStyle.Italic);
                                txtAnnotate.Font = fnt;
                            }
                            if (fStyle == "bold")
                            {
                                Font fnt = new Font(txtAnnotate.Font.FontFamily, txtAnnotate.Font.Size, FontStyle.Bold);
                                txtAnnotate.Font = fnt;
                            }
                        }
                    }
                }
            }
        }

        private void btnCancelOpt_Click(object sender, EventArgs e)
        {
            // The parent is told the options form is gone before it closes, as OK does too.
            parent.setOptionsFormToNull();
            if (marginsAreDirty)
            {
                // Flipping the box raises chkMargin_CheckedChanged again, which restores
                // useMargins and clears marginsAreDirty.
                chkMargin.Checked = !chkMargin.Checked;
            }
            // panelIsDirty is static and is only set by OK, so once OK has been pressed in this
            // process, Cancel keeps whatever annotation Apply placed.
            if (!panelIsDirty)
            {
                // A snapshot list is taken because removing items from panel.Controls while
                // enumerating it would change the collection under the loop.
                var c = panel.Controls.OfType<Control>().ToList();
                foreach (Control cnt in c)
                {
                    if (cnt.Name == "annotate")
                        panel.Controls.Remove(cnt);
                }

            }
            Close();
        }

        private void btnFont_Click(object sender, EventArgs e)
        {
            // Seeds the dialog with the current font; if the dialog is cancelled, the text box
            // keeps its font.
            fontDialog1.Font = txtAnnotate.Font;
            DialogResult result = fontDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                txtAnnotate.Font = fontDialog1.Font;
            }
        }

        /// <summary>
        /// rdoC sits in panel1, a different container from the eight position buttons, so WinForms
        /// does not clear it automatically; each of these handlers clears it by hand and sets
        /// firstInstance.
        /// </summary>
        private void rdoUL_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        private void rdoUC_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        private void rdoUR_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        private void rdoCR_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        private void rdoLR_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        private void rdoLC_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        private void rdoLL_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        private void rdoCL_CheckedChanged(object sender, EventArgs e)
        {
            rdoC.Checked = false;
            firstInstance = true;
        }

        /// <summary>
        /// No action; checking rdoC does not clear the position buttons, and Apply ignores it.
        /// </summary>
        private void rdoC_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// No action, so choosing rdoCC leaves rdoC and firstInstance as they are.
        /// </summary>
        private void rdoCC_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Also called by OK; the position buttons share groupBox1, so at most one of them is
        /// checked and at most one text box is added.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {

            // Same snapshot-and-remove as in Cancel; setPanelText repeats it so it also works when
            // called on its own.
            var c = panel.Controls.OfType<Control>().ToList();
            foreach (Control cnt in c)
            {
                if (cnt.Name == "annotate")
                    panel.Controls.Remove(cnt);
            }
            if (rdoUL.Checked)
            {
                setPanelText(rdoUL);

            }
            if (rdoUC.Checked)
            {
                setPanelText(rdoUC);
            }
            if (rdoUR.Checked)
            {
                setPanelText(rdoUR);
            }
            if (rdoCR.Checked)
            {
                setPanelText(rdoCR);
            }
            if (rdoLR.Checked)
            {
                setPanelText(rdoLR);
            }
            if (rdoLC.Checked)
            {
                setPanelText(rdoLC);
            }
            if (rdoLL.Checked)
            {
                setPanelText(rdoLL);
            }
            if (rdoCL.Checked)
            {
                setPanelText(rdoCL);
            }
            if (rdoCC.Checked)
            {
                setPanelText(rdoCC);
            }

        }

        /// <summary>
        /// The button's Name, not its Checked state, selects the position, and a name matching no
        /// branch leaves the new box at 0,0.
        /// </summary>
        public void setPanelText(RadioButton rdo)
        {
            var c = panel.Controls.OfType<Control>().ToList();
            foreach (Control cnt in c)
            {
                if (cnt.Name == "annotate")
                    panel.Controls.Remove(cnt);
            }
            TextBox textbox = new TextBox();
            textbox.Multiline = true;
            textbox.Name = "annotate";
            textbox.Text = txtAnnotate.Text;

            textbox.Font = txtAnnotate.Font;

            // Sized for one line of text plus 10 pixels, even though the box is multiline.
            textbox.Height = textbox.Font.Height + 10;
            // Doubles the width a new TextBox starts with; this does not depend on the text, which
            // is measured below only for placement.
            textbox.Width = (int)(textbox.Width * 2F);

            // The 1x1 bitmap only supplies a Graphics to measure with; MeasureTrailingSpaces makes
            // trailing blanks count toward the width used for centring and right alignment.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
            System.Drawing.SizeF textSize = g.MeasureString(textbox.Text, textbox.Font, new PointF(0, 0), new StringFormat(StringFormatFlags.MeasureTrailingSpaces));

            textbox.BorderStyle = BorderStyle.None;

            // Example: a 600 by 400 panel and text measuring 200 by 20 give middlewidth 300,
            // middleheight 200, width 100 and height 10, so a centred column puts Left at 200.
            int middlewidth = panel.Width / 2; //find center of panel
            int middleheight = panel.Height / 2; //find center of panel
            int width = (int)textSize.Width / 2;  //find center of text
            int height = (int)textSize.Height / 2;  //find center of text


            if (rdo.Name == "rdoUL")
            {
                // Left and top edges keep a fixed 10 pixel inset.
                textbox.Left = 10;
                textbox.Top = 10;
            }
            if (rdo.Name == "rdoUC")
            {
                textbox.Left = middlewidth - width;
                textbox.Top = 10;
            }
            if (rdo.Name == "rdoUR")
            {
                // Uses panel.Right, the panel's right edge in its parent's coordinates (Left plus
                // Width); with Left 0, width 600 and text 200 wide, Left is 400.
                textbox.Left = panel.Right - (int)textSize.Width;
                textbox.Top = 10;
            }
            if (rdo.Name == "rdoCR")
            {
                textbox.Left = panel.Right - (int)textSize.Width;
                textbox.Top = middleheight;
            }
            if (rdo.Name == "rdoLR")
            {
                textbox.Left = panel.Right - (int)textSize.Width;
                // Bottom rows sit one font height plus 10 pixels above the panel's height; with
                // height 400 and a 20 pixel font, Top is 370.
                textbox.Top = panel.Height - textbox.Font.Height - 10;
            }
            if (rdo.Name == "rdoLC")
            {
                textbox.Left = middlewidth - width;
                textbox.Top = panel.Height - textbox.Font.Height - 10;
            }
            if (rdo.Name == "rdoLL")
            {
                textbox.Left = 10;
                textbox.Top = panel.Height - textbox.Font.Height - 10;
            }
            if (rdo.Name == "rdoCL")
            {
                textbox.Left = 10;
                textbox.Top = middleheight;
            }
            if (rdo.Name == "rdoCC")
            {
                textbox.Left = middlewidth - width;
                // Shifted 20 pixels below the vertical centre; in the example Top is 200 - 10 + 20
                // = 210.
                textbox.Top = middleheight - height + 20;
            }

            panel.Controls.Add(textbox);
            // Brought to the front so it draws above controls already on the panel.
            textbox.BringToFront();

        }
        private void buttonOK(object sender, EventArgs e)
        {
            // Set before Apply and never cleared, so a later Cancel in this process keeps the
            // annotation.
            panelIsDirty = true;
            btnApply_Click(sender, e);
            XmlDocument xDoc = new XmlDocument();
            string startupPath = Application.StartupPath;
            xDoc.Load(startupPath + "/init.xml");

            // Each of these three sections must exist, or reading OuterXml fails before anything
            // is written; only these three are written back, so any other content under
            // Configuration is dropped.
            XmlNode selectedPathsNode = xDoc.SelectSingleNode("//SelectedPaths");
            string selectedPathsXml = selectedPathsNode.OuterXml;

            XmlNode processCollectionNode = xDoc.SelectSingleNode("//ProcessCollection");
            string processCollectionXml = processCollectionNode.OuterXml;

            XmlNode uiNode = xDoc.SelectSingleNode("//UI");
            string uiXml = uiNode.OuterXml;

            // The UI section is edited in a separate document loaded from its text, so the result
            // can be taken out again as OuterXml and spliced in.
            XmlDocument childXML = new XmlDocument();
            childXML.LoadXml(uiXml);
            XmlNodeList nodes = childXML.SelectNodes("/UI");
            foreach (XmlNode childnode in nodes)
            {
                // memsize, save, x, y, appwidth, appheight and splitter keep the text they were
                // read with; each must exist, since the indexer returns null for a missing child.
                childnode["memsize"].InnerText = childnode["memsize"].InnerText;
                childnode["save"].InnerText = childnode["save"].InnerText;
                childnode["x"].InnerText = childnode["x"].InnerText;
                childnode["y"].InnerText = childnode["y"].InnerText;
                childnode["appwidth"].InnerText = childnode["appwidth"].InnerText;
                childnode["appheight"].InnerText = childnode["appheight"].InnerText;
                childnode["splitter"].InnerText = childnode["splitter"].InnerText;
                if (chkMargin.Checked)
                    childnode["margins"].InnerText = "1";
                else
                    childnode["margins"].InnerText = "0";
                // Only the checked button writes its code, using the same codes the constructor
                // looks for.
                if (rdoUL.Checked)
                    childnode["radiobuttonstart"].InnerText = "ul";
                if (rdoUC.Checked)
                    childnode["radiobuttonstart"].InnerText = "uc";
                if (rdoUR.Checked)
                    childnode["radiobuttonstart"].InnerText = "ur";
                if (rdoCR.Checked)
                    childnode["radiobuttonstart"].InnerText = "cr";
                if (rdoLR.Checked)
                    childnode["radiobuttonstart"].InnerText = "lr";
                if (rdoLC.Checked)
                    childnode["radiobuttonstart"].InnerText = "lc";
                if (rdoLL.Checked)
                    childnode["radiobuttonstart"].InnerText = "ll";
                if (rdoCL.Checked)
                    childnode["radiobuttonstart"].InnerText = "cl";
                if (rdoCC.Checked)
                    childnode["radiobuttonstart"].InnerText = "cc";
                childnode["text"].InnerText = txtAnnotate.Text;
                childnode["fontname"].InnerText = txtAnnotate.Font.Name;
                childnode["fontsize"].InnerText = txtAnnotate.Font.Size.ToString();
                // Style.ToString() gives names such as "Bold" or "Regular", which the constructor
                // lower-cases before comparing.
                childnode["fontstyle"].InnerText = txtAnnotate.Font.Style.ToString();
            }

            StringBuilder childnodestring = new StringBuilder();
            foreach (XmlNode childnode in nodes)
            {
                childnodestring.Append(childnode.OuterXml);
            }


            // File.OpenWrite overwrites from the start without truncating, so if the new text is
            // shorter, old bytes stay after it; the read-back below cuts them off at the first
            // closing tag.
            using (FileStream fs = File.OpenWrite(startupPath + "/init.xml"))
            {
                // GetBytes emits no byte order mark, so the four pieces join as one continuous
                // UTF-8 text.
                Byte[] info = new UTF8Encoding(true).GetBytes(selectedPathsXml);
                fs.Write(info, 0, info.Length);
                info = new UTF8Encoding(true).GetBytes(processCollectionXml);
                fs.Write(info, 0, info.Length);
                info = new UTF8Encoding(true).GetBytes(childnodestring.ToString());
                fs.Write(info, 0, info.Length);
                info = new UTF8Encoding(true).GetBytes(@"</Configuration>");
                fs.Write(info, 0, info.Length);
            }
            string initfile = "";
            string removeStr;
            using (StreamReader sr = new StreamReader(startupPath + "/init.xml"))
            {
                initfile = sr.ReadToEnd();
                int foundIndex = initfile.IndexOf("</Configuration>");
                removeStr = initfile.Remove(foundIndex);
                removeStr += "</Configuration>";
            }
            // Prepends the XML declaration and the opening Configuration tag, which the stream
            // write above left out, making the file a complete document again.
            File.WriteAllText(startupPath + "/init.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + "<Configuration>" + removeStr);
            parent.setOptionsFormToNull();
            Close();

        }

        private void chkMargin_CheckedChanged(object sender, EventArgs e)
        {
            // Cancel turns the box back while it differs from what init.xml held.
            marginsAreDirty = chkMargin.Checked != initMargins;
            // useMargins mirrors the box on every change, including the flips made by the
            // constructor and by Cancel.
            if (chkMargin.Checked)
            {
                useMargins = true;
                
            }
            else
            {
                useMargins = false;
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // form is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancelOpt = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rdoCC = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rdoC = new System.Windows.Forms.RadioButton();
            this.rdoCL = new System.Windows.Forms.RadioButton();
            this.rdoLL = new System.Windows.Forms.RadioButton();
            this.rdoLC = new System.Windows.Forms.RadioButton();
            this.rdoLR = new System.Windows.Forms.RadioButton();
            this.rdoCR = new System.Windows.Forms.RadioButton();
            this.rdoUR = new System.Windows.Forms.RadioButton();
            this.rdoUC = new System.Windows.Forms.RadioButton();
            this.rdoUL = new System.Windows.Forms.RadioButton();
            this.btnFont = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.txtAnnotate = new System.Windows.Forms.TextBox();
            this.chkMargin = new System.Windows.Forms.CheckBox();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            this.btnApply = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancelOpt
            // 
            this.btnCancelOpt.Location = new System.Drawing.Point(324, 177);
            this.btnCancelOpt.Name = "btnCancelOpt";
            this.btnCancelOpt.Size = new System.Drawing.Size(75, 23);
            this.btnCancelOpt.TabIndex = 1;
            this.btnCancelOpt.Text = "Cancel";
            this.btnCancelOpt.UseVisualStyleBackColor = true;
            this.btnCancelOpt.Click += new System.EventHandler(this.btnCancelOpt_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(6, 177);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.buttonOK);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.Menu;
            this.groupBox1.Controls.Add(this.rdoCC);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.rdoCL);
            this.groupBox1.Controls.Add(this.rdoLL);
            this.groupBox1.Controls.Add(this.rdoLC);
            this.groupBox1.Controls.Add(this.rdoLR);
            this.groupBox1.Controls.Add(this.rdoCR);
            this.groupBox1.Controls.Add(this.rdoUR);
            this.groupBox1.Controls.Add(this.rdoUC);
            this.groupBox1.Controls.Add(this.rdoUL);
            this.groupBox1.Controls.Add(this.btnFont);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Controls.Add(this.txtAnnotate);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(3, 34);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(396, 136);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Annotation";
            // 
            // rdoCC
            // 
            this.rdoCC.AutoSize = true;
            this.rdoCC.Location = new System.Drawing.Point(32, 50);
            this.rdoCC.Name = "rdoCC";
            this.rdoCC.Size = new System.Drawing.Size(14, 13);
            this.rdoCC.TabIndex = 0;
            this.rdoCC.TabStop = true;
            this.rdoCC.UseVisualStyleBackColor = true;
            this.rdoCC.CheckedChanged += new System.EventHandler(this.rdoCC_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.rdoC);
            this.panel1.Location = new System.Drawing.Point(132, 136);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(33, 30);
            this.panel1.TabIndex = 20;
            // 
            // rdoC
            // 
            this.rdoC.AutoSize = true;
            this.rdoC.Location = new System.Drawing.Point(9, 8);
            this.rdoC.Name = "rdoC";
            this.rdoC.Size = new System.Drawing.Size(14, 13);
            this.rdoC.TabIndex = 0;
            this.rdoC.UseVisualStyleBackColor = true;
            this.rdoC.CheckedChanged += new System.EventHandler(this.rdoC_CheckedChanged);
            // 
            // rdoCL
            // 
            this.rdoCL.AutoSize = true;
            this.rdoCL.Location = new System.Drawing.Point(6, 50);
            this.rdoCL.Name = "rdoCL";
            this.rdoCL.Size = new System.Drawing.Size(14, 13);
            this.rdoCL.TabIndex = 22;
            this.rdoCL.UseVisualStyleBackColor = true;
            this.rdoCL.CheckedChanged += new System.EventHandler(this.rdoCL_CheckedChanged);
            // 
            // rdoLL
            // 
            this.rdoLL.AutoSize = true;
            this.rdoLL.Location = new System.Drawing.Point(6, 83);
            this.rdoLL.Name = "rdoLL";
            this.rdoLL.Size = new System.Drawing.Size(14, 13);
            this.rdoLL.TabIndex = 21;
            this.rdoLL.UseVisualStyleBackColor = true;
            this.rdoLL.CheckedChanged += new System.EventHandler(this.rdoLL_CheckedChanged);
            // 
            // rdoLC
            // 
            this.rdoLC.AutoSize = true;
            this.rdoLC.Location = new System.Drawing.Point(32, 83);
            this.rdoLC.Name = "rdoLC";
            this.rdoLC.Size = new System.Drawing.Size(14, 13);
            this.rdoLC.TabIndex = 20;
            this.rdoLC.UseVisualStyleBackColor = true;
            this.rdoLC.CheckedChanged += new System.EventHandler(this.rdoLC_CheckedChanged);
            // 
            // rdoLR
            // 
            this.rdoLR.AutoSize = true;
            this.rdoLR.Location = new System.Drawing.Point(57, 83);
            this.rdoLR.Name = "rdoLR";
            this.rdoLR.Size = new System.Drawing.Size(14, 13);
            this.rdoLR.TabIndex = 19;
            this.rdoLR.UseVisualStyleBackColor = true;
            this.rdoLR.CheckedChanged += new System.EventHandler(this.rdoLR_CheckedChanged);
            // 
            // rdoCR
            // 
            this.rdoCR.AutoSize = true;
            this.rdoCR.Location = new System.Drawing.Point(57, 50);
            this.rdoCR.Name = "rdoCR";
            this.rdoCR.Size = new System.Drawing.Size(14, 13);
            this.rdoCR.TabIndex = 18;
            this.rdoCR.UseVisualStyleBackColor = true;
            this.rdoCR.CheckedChanged += new System.EventHandler(this.rdoCR_CheckedChanged);
            // 
            // rdoUR
            // 
            this.rdoUR.AutoSize = true;
            this.rdoUR.Location = new System.Drawing.Point(57, 17);
            this.rdoUR.Name = "rdoUR";
            this.rdoUR.Size = new System.Drawing.Size(14, 13);
            this.rdoUR.TabIndex = 17;
            this.rdoUR.UseVisualStyleBackColor = true;
            this.rdoUR.CheckedChanged += new System.EventHandler(this.rdoUR_CheckedChanged);
            // 
            // rdoUC
            // 
            this.rdoUC.AutoSize = true;
            this.rdoUC.Checked = true;
            this.rdoUC.Location = new System.Drawing.Point(32, 17);
            this.rdoUC.Name = "rdoUC";
            this.rdoUC.Size = new System.Drawing.Size(14, 13);
            this.rdoUC.TabIndex = 16;
            this.rdoUC.TabStop = true;
            this.rdoUC.UseVisualStyleBackColor = true;
            this.rdoUC.CheckedChanged += new System.EventHandler(this.rdoUC_CheckedChanged);
            // 
            // rdoUL
            // 
            this.rdoUL.AutoSize = true;
            this.rdoUL.Location = new System.Drawing.Point(6, 17);
            this.rdoUL.Name = "rdoUL";
            this.rdoUL.Size = new System.Drawing.Size(14, 13);
            this.rdoUL.TabIndex = 15;
            this.rdoUL.UseVisualStyleBackColor = true;
            this.rdoUL.CheckedChanged += new System.EventHandler(this.rdoUL_CheckedChanged);
            // 
            // btnFont
            // 
            this.btnFont.Location = new System.Drawing.Point(2, 105);
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size(45, 23);
            this.btnFont.TabIndex = 14;
            this.btnFont.Text = "Font";
            this.btnFont.UseVisualStyleBackColor = true;
            this.btnFont.Click += new System.EventHandler(this.btnFont_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.HighlightText;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Location = new System.Drawing.Point(3, 15);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(69, 83);
            this.panel2.TabIndex = 13;
            // 
            // txtAnnotate
            // 
            this.txtAnnotate.Location = new System.Drawing.Point(90, 11);
            this.txtAnnotate.Multiline = true;
            this.txtAnnotate.Name = "txtAnnotate";
            this.txtAnnotate.Size = new System.Drawing.Size(302, 119);
            this.txtAnnotate.TabIndex = 2;
            // 
            // chkMargin
            // 
            this.chkMargin.AutoSize = true;
            this.chkMargin.Location = new System.Drawing.Point(8, 12);
            this.chkMargin.Name = "chkMargin";
            this.chkMargin.Size = new System.Drawing.Size(122, 17);
            this.chkMargin.TabIndex = 18;
            this.chkMargin.Text = "Use Margin Padding";
            this.chkMargin.UseVisualStyleBackColor = true;
            this.chkMargin.CheckedChanged += new System.EventHandler(this.chkMargin_CheckedChanged);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(93, 177);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 19;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // Form3
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Menu;
            this.ClientSize = new System.Drawing.Size(403, 209);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.chkMargin);
            this.Controls.Add(this.btnCancelOpt);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Form3";
            this.Text = "Form3";
            this.TopMost = true;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancelOpt;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtAnnotate;
        private System.Windows.Forms.Button btnFont;
        private System.Windows.Forms.CheckBox chkMargin;
        private System.Windows.Forms.FontDialog fontDialog1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.RadioButton rdoCL;
        private System.Windows.Forms.RadioButton rdoLL;
        private System.Windows.Forms.RadioButton rdoLC;
        private System.Windows.Forms.RadioButton rdoLR;
        private System.Windows.Forms.RadioButton rdoCR;
        private System.Windows.Forms.RadioButton rdoUR;
        private System.Windows.Forms.RadioButton rdoUC;
        private System.Windows.Forms.RadioButton rdoUL;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Lives in panel1, so it forms its own radio group apart from the eight position buttons
        /// in groupBox1.
        /// </summary>
        private System.Windows.Forms.RadioButton rdoC;
        private System.Windows.Forms.RadioButton rdoCC;

        private System.ComponentModel.IContainer components = null;
    }
}

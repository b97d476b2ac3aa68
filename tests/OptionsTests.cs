using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using simpleViewer;
using Xunit;

public class OptionsTests
{
    static string initXml = Path.Combine(Application.StartupPath, "init.xml");

    /// <summary>
    /// The options dialog that the viewer's Options button opens.
    /// </summary>
    static Form3 openOptions(Form1 form)
    {
        Helpers.click(form, "btnOptions");
        return Application.OpenForms.OfType<Form3>().Single();
    }

    /// <summary>
    /// An options dialog over the viewer; init.xml and useMargins are put back as they were.
    /// </summary>
    static void options(Action<Form1, Form3> body)
    {
        string saved = File.ReadAllText(initXml);
        Helpers.viewer(form =>
        {
            Form3 dialog = openOptions(form);
            try
            {
                body(form, dialog);
            }
            finally
            {
                dialog.Close();
                File.WriteAllText(initXml, saved);
                Form3.useMargins = false;
            }
        });
    }

    static TextBox annotation(Form1 form)
    {
        return form.returnPanel().Controls.OfType<TextBox>().SingleOrDefault(c => c.Name == "annotate");
    }

    [Fact]
    public void applyPlacesTheAnnotation()
    {
        options((form, dialog) =>
        {
            Helpers.get<TextBox>(dialog, "txtAnnotate").Text = "Note";
            Helpers.get<RadioButton>(dialog, "rdoUL").Checked = true;
            Helpers.get<Button>(dialog, "btnApply").PerformClick();
            Assert.Equal("Note", annotation(form).Text);
            Assert.Equal(new Point(10, 10), annotation(form).Location);

            Helpers.get<RadioButton>(dialog, "rdoLR").Checked = true;
            Helpers.get<Button>(dialog, "btnApply").PerformClick();
            TextBox text = annotation(form);
            Panel panel = form.returnPanel();
            SizeF size = Graphics.FromImage(new Bitmap(1, 1)).MeasureString("Note", text.Font, new PointF(0, 0), new StringFormat(StringFormatFlags.MeasureTrailingSpaces));
            Assert.Equal(panel.Right - (int)size.Width, text.Left);
            Assert.Equal(panel.Height - text.Font.Height - 10, text.Top);
        });
    }

    [Fact]
    public void cancelBeforeOkTakesTheAnnotationAway()
    {
        options((form, dialog) =>
        {
            typeof(Form3).GetField("panelIsDirty", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Helpers.get<TextBox>(dialog, "txtAnnotate").Text = "Note";
            Helpers.get<Button>(dialog, "btnApply").PerformClick();
            Assert.NotNull(annotation(form));
            Helpers.get<Button>(dialog, "btnCancelOpt").PerformClick();
            Assert.Null(annotation(form));
        });
    }

    [Fact]
    public void cancelTakesBackTheMarginBoxAndOkKeepsIt()
    {
        options((form, dialog) =>
        {
            Draw draw = Helpers.get<Draw>(form, "draw");
            form.openFile(Helpers.sampleDxf());
            double plain = draw.getScale();

            Helpers.get<CheckBox>(dialog, "chkMargin").Checked = true;
            Helpers.get<Button>(dialog, "btnCancelOpt").PerformClick();
            Assert.False(Form3.useMargins);
            Helpers.click(form, "btnZoomAll");
            Assert.Equal(plain, draw.getScale());

            dialog = openOptions(form);
            Helpers.get<CheckBox>(dialog, "chkMargin").Checked = true;
            Helpers.get<Button>(dialog, "btnOK").PerformClick();
            Assert.Contains("<margins>1</margins>", File.ReadAllText(initXml));
            Helpers.click(form, "btnZoomAll");
            double inset = draw.getScale();
            Assert.True(inset < plain);

            // Unticked, then cancelled: the saved setting stays on.
            dialog = openOptions(form);
            Helpers.get<CheckBox>(dialog, "chkMargin").Checked = false;
            Helpers.get<Button>(dialog, "btnCancelOpt").PerformClick();
            Assert.True(Form3.useMargins);
            Helpers.click(form, "btnZoomAll");
            Assert.Equal(inset, draw.getScale());
        });
    }

    [Fact]
    public void okSavesTheSettingsAndTheNextDialogReadsThemBack()
    {
        options((form, dialog) =>
        {
            TextBox text = Helpers.get<TextBox>(dialog, "txtAnnotate");
            text.Text = "Saved note";
            text.Font = new Font(text.Font.FontFamily, 14, FontStyle.Bold);
            Helpers.get<RadioButton>(dialog, "rdoCR").Checked = true;
            Helpers.get<CheckBox>(dialog, "chkMargin").Checked = true;
            Helpers.get<Button>(dialog, "btnOK").PerformClick();

            XmlDocument saved = new XmlDocument();
            saved.Load(initXml);
            Assert.NotNull(saved.SelectSingleNode("/Configuration/SelectedPaths"));
            Assert.NotNull(saved.SelectSingleNode("/Configuration/ProcessCollection"));
            XmlNode ui = saved.SelectSingleNode("/Configuration/UI");
            Assert.Equal(new[] { "1", "cr", "Saved note", text.Font.Name, text.Font.Size.ToString(), "Bold" },
                new[] { "margins", "radiobuttonstart", "text", "fontname", "fontsize", "fontstyle" }.Select(n => ui[n].InnerText));

            Form3.useMargins = false;
            Form3 next = new Form3(form);
            TextBox nextText = Helpers.get<TextBox>(next, "txtAnnotate");
            Assert.Equal("Saved note", nextText.Text);
            Assert.Equal(text.Font.Name, nextText.Font.Name);
            Assert.Equal(14, nextText.Font.Size);
            Assert.True(nextText.Font.Bold);
            Assert.True(Helpers.get<RadioButton>(next, "rdoCR").Checked);
            Assert.True(Helpers.get<CheckBox>(next, "chkMargin").Checked);
            Assert.True(Form3.useMargins);
            next.Dispose();

            // A style word in lower case is read as well.
            File.WriteAllText(initXml, File.ReadAllText(initXml).Replace("<fontstyle>Bold</fontstyle>", "<fontstyle>italic</fontstyle>"));
            next = new Form3(form);
            Assert.True(Helpers.get<TextBox>(next, "txtAnnotate").Font.Italic);
            next.Dispose();
        });
    }
}

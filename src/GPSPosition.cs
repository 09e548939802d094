using System;
using System.Drawing;
using System.Windows.Forms;


namespace Torrimex.Navsuite.Applications.Position
{
  /// <summary>
  /// The position page: two captions and eight value texts, each scaled to fill its cell.
  /// </summary>
  public sealed class GPSPosition : System.Windows.Forms.UserControl
  {
    // Captions first (SOG, COG), then the values in UpdateGPS's order.
    private static readonly string[] LabelNames = { "lblSOG", "lblCOG",
      "lblLat", "lblLon", "lblSOGValue", "lblTime", "lblCOGValue", "lblDate", "lblFixMode", "lblDatum" };

    // Each text's cell as fractions of the control: x, y, width, height.
    private static readonly RectangleF[] Cells = {
      new RectangleF(0f, .62f, .15f, .19f), new RectangleF(0f, .81f, .15f, .19f),
      new RectangleF(0f, 0f, 1f, .22f), new RectangleF(0f, .22f, 1f, .22f),
      new RectangleF(.15f, .62f, .4f, .19f), new RectangleF(.55f, .62f, .45f, .19f),
      new RectangleF(.15f, .81f, .4f, .19f), new RectangleF(.55f, .81f, .45f, .19f),
      new RectangleF(0f, .46f, .5f, .12f), new RectangleF(.5f, .46f, .5f, .12f) };

    private const int CaptionCount = 2;

    private Label[] _labels = new Label[LabelNames.Length];
    // The fonts as set; the labels get them scaled to their cells.
    private Font[] _fonts = new Font[LabelNames.Length];
    private Size _laidOutSize;

    /// <summary>
    /// Once set, the texts are laid out again at the next layout or paint, which clears it.
    /// </summary>
    public bool CallResize { get; set; }

    public GPSPosition()
    {
      for(int iter = 0; iter < _labels.Length; iter++)
      {
        _labels[iter] = new Label();
        _labels[iter].Name = LabelNames[iter];
        _labels[iter].TextAlign = ContentAlignment.MiddleCenter;
        _fonts[iter] = Font;
      }
      Controls.AddRange(_labels);
      CallResize = true;
    }

    public void SetBottomLabels(string sog, string cog)
    {
      _labels[0].Text = sog;
      _labels[1].Text = cog;
    }

    public void UpdateTop(string lat, string lon)
    {
      SetTexts(CaptionCount, lat, lon);
    }

    public void UpdateBottom(string sog, string timeOfDay, string cog, string monthDayYear)
    {
      SetTexts(CaptionCount + 2, sog, timeOfDay, cog, monthDayYear);
    }

    public void UpdateMiddle(string gsaFixMode, string datum)
    {
      SetTexts(CaptionCount + 6, gsaFixMode, datum);
    }

    public void SetLabelColors(params Color[] colors)
    {
      for(int iter = 0; iter < colors.Length; iter++)
        _labels[iter].ForeColor = colors[iter];
    }

    public void SetTextColors(params Color[] colors)
    {
      for(int iter = 0; iter < colors.Length; iter++)
        _labels[CaptionCount + iter].ForeColor = colors[iter];
    }

    public void SetLabelFonts(params Font[] fonts)
    {
      Array.Copy(fonts, 0, _fonts, 0, fonts.Length);
      CallResize = true;
    }

    public void SetTextFonts(params Font[] fonts)
    {
      Array.Copy(fonts, 0, _fonts, CaptionCount, fonts.Length);
      CallResize = true;
    }

    private void SetTexts(int first, params string[] texts)
    {
      for(int iter = 0; iter < texts.Length; iter++)
      {
        Label label = _labels[first + iter];
        label.Text = texts[iter];
        // A text that outgrows its cell is laid out again at the next paint.
        if(TextRenderer.MeasureText(label.Text, label.Font).Width > label.Width)
          CallResize = true;
      }
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      if(CallResize || Size != _laidOutSize)
        LayOutTexts();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if(CallResize)
        LayOutTexts();
      base.OnPaint(e);
    }

    /// <summary>
    /// Puts each text in its cell, in its font scaled so that the current text fills the cell.
    /// </summary>
    private void LayOutTexts()
    {
      CallResize = false;
      _laidOutSize = Size;
      for(int iter = 0; iter < _labels.Length; iter++)
      {
        Rectangle cell = Rectangle.Round(new RectangleF(Cells[iter].X * Width, Cells[iter].Y * Height,
          Cells[iter].Width * Width, Cells[iter].Height * Height));
        _labels[iter].Bounds = cell;
        Size textSize = TextRenderer.MeasureText(_labels[iter].Text + " ", _fonts[iter]);
        float scale = 0.9f * Math.Min((float)cell.Width / textSize.Width, (float)cell.Height / textSize.Height);
        if(scale > 0)
          _labels[iter].Font = new Font(_fonts[iter].FontFamily, _fonts[iter].Size * scale, _fonts[iter].Style);
      }
    }
  }
}

/*
 * Shows satellites as a five-column table under header labels, with an HDOP line docked at the
 * bottom. UpdateSatInfo creates rows only when a higher row index first arrives, and the rows stay
 * afterwards; ClearTable only blanks their text. OnLayout places headers and rows by hand, giving
 * each column an equal share of the client width. SetColors also records the row colour so that
 * rows created later match the existing ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Toolkit.LanguageTranslation;


namespace Torrimex.Navsuite.Applications.Position
{
  /// <summary>
  /// The satellite page: a table of five columns under their headers, and the HDOP below it.
  /// </summary>
  public sealed class SatStatus : System.Windows.Forms.UserControl
  {
    private const int ColumnCount = 5;

    private Label[] _headers = new Label[ColumnCount];
    // Rows are added as a longer list needs them and are only blanked after.
    private List<Label[]> _rows = new List<Label[]>();
    private Label _hdop = new Label();
    /// <summary>
    /// Colour given to rows created after SetColors, so new rows match the old ones.
    /// </summary>
    private Color _rowColor = SystemColors.ControlText;

    public SatStatus()
    {
      SuspendLayout();
      for(int col = 0; col < ColumnCount; col++)
        _headers[col] = AddLabel("col" + col, ForeColor);
      _hdop.Name = "lblHDOP";
      _hdop.Dock = DockStyle.Bottom;
      Controls.Add(_hdop);
      // Shows the HDOP caption from the start, followed by LT's no-value text.
      UpdateHDOP(LT.NoValue);
      ResumeLayout();
    }

    /// <summary>
    /// The font of the column headers.
    /// </summary>
    public Font FontHeader
    {
      // Reads only the first header, because the setter gives every header the same font.
      get { return _headers[0].Font; }
      set
      {
        foreach(Label header in _headers)
          header.Font = value;
        // Lays out again because the header height, and so every row's top, follows this font's
        // height.
        PerformLayout();
      }
    }

    /// <summary>
    /// Reads exactly ColumnCount entries, so a shorter array throws IndexOutOfRangeException.
    /// </summary>
    public void SetColLabels(params string[] headers)
    {
      for(int col = 0; col < ColumnCount; col++)
        _headers[col].Text = headers[col];
    }

    /// <summary>
    /// Blanks every row.
    /// </summary>
    public void ClearTable()
    {
      foreach(Label[] row in _rows)
        foreach(Label cell in row)
          cell.Text = "";
    }

    public void UpdateSatInfo(int row, int satNumber, int signal, string status, int azimuth, int elevation)
    {
      // Adds rows until the index exists. With two rows and row 4, it adds rows 2, 3 and 4, laying
      // out after each one. A negative row adds nothing and then throws at _rows[row].
      while(_rows.Count <= row)
      {
        Label[] cells = new Label[ColumnCount];
        for(int col = 0; col < ColumnCount; col++)
          cells[col] = AddLabel("row" + _rows.Count + "col" + col, _rowColor);
        _rows.Add(cells);
        PerformLayout();
      }
      // Azimuth and elevation get a degree sign; number and signal are plain integers.
      string[] texts = { satNumber.ToString(), signal.ToString(), status, azimuth + "°", elevation + "°" };
      for(int col = 0; col < ColumnCount; col++)
        _rows[row][col].Text = texts[col];
    }

    public void UpdateHDOP(string text)
    {
      _hdop.Text = LT.Get("HDOP") + ": " + text;
    }

    /// <summary>
    /// Colours of the headers, the rows and the HDOP.
    /// </summary>
    public void SetColors(Color header, Color rows, Color hdop)
    {
      _rowColor = rows;
      foreach(Label cell in _headers)
        cell.ForeColor = header;
      foreach(Label[] row in _rows)
        foreach(Label cell in row)
          cell.ForeColor = rows;
      _hdop.ForeColor = hdop;
    }

    private Label AddLabel(string name, Color color)
    {
      Label label = new Label();
      label.Name = name;
      label.ForeColor = color;
      Controls.Add(label);
      return label;
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      // Uses integer division, so a 483-pixel width gives 96-pixel columns and leaves 3 pixels at
      // the right.
      int width = ClientSize.Width / ColumnCount;
      // Headers are the header font's height plus 6, and rows are the control font's height plus
      // 4, stacked below the headers. With heights of 16 and 13, headers are 22 high, row 0 starts
      // at 22 and row 1 at 39.
      int headerHeight = FontHeader.Height + 6;
      for(int col = 0; col < ColumnCount; col++)
      {
        _headers[col].Bounds = new Rectangle(col * width, 0, width, headerHeight);
        for(int row = 0; row < _rows.Count; row++)
          _rows[row][col].Bounds = new Rectangle(col * width, headerHeight + row * (Font.Height + 4), width, Font.Height + 4);
      }
    }
  }
}

using System;
using System.Drawing;
namespace Noise.Controls {
  ///<summary>Represents symbols that the NoiseGraph can draw.</summary>
  public class Symbol {
    /// <summary>
    /// Instances come only from the static properties. Each call returns a new Symbol, so changing
    /// Size, Border or Fill affects just that curve.
    /// </summary>
    protected SymbolType type;
    protected Pen             border=new Pen(Color.Black);
    protected Brush           fill=new SolidBrush(Color.DarkSlateBlue);
    protected Single          size=10.0f;
    private Symbol(SymbolType type) {
      this.type=type;
    }

    /// <summary>The size of the points in pixels.</summary>
    /// <remarks>Squares are drawn as squares with edge lengths [<see cref="Size"/>]. Circles are drawn as circles with diameters [<see cref="Size"/>].
    /// Triangles are inscribed in circles with diameters [<see cref="Size"/>].</remarks>
    public Single Size {
      get { return size; }
      set { size=value; }
    }

    /// <summary>Gives the <see cref="Border"/> of the <see cref="Symbol"/>, which might be <see langword="null"/>.</summary>
    public Pen Border {
      get { return border; }
      set { border=value; }
    }

    /// <summary>Gives the <see cref="Fill"/> of the <see cref="Symbol"/>, which might be <see langword="null"/>.</summary>
    public Brush Fill {
      get { return fill; }
      set { fill=value; }
    }

    /// <summary>Gives a <see cref="Symbol"/> that represents a circle.</summary>
    public static Symbol Circle { get { return new Symbol(SymbolType.Circle); } }

    /// <summary>Gives a <see cref="Symbol"/> that represents a triangle with the point down.</summary>
    public static Symbol DownTriangle { get { return new Symbol(SymbolType.DownTriangle); } }

    /// <summary>Gives a <see cref="Symbol"/> that represents a square.</summary>
    public static Symbol Square { get { return new Symbol(SymbolType.Square); } }

    /// <summary>Gives a <see cref="Symbol"/> that represents a triangle with the point up.</summary>
    public static Symbol UpTriangle { get { return new Symbol(SymbolType.UpTriangle); } }

    /// <summary>
    /// Fill is painted before the border so the outline stays on top. A null fill or border, or a
    /// zero-width border, is skipped.
    /// </summary>
    internal void Draw(Graphics graphics,PointF centre) {
      if(type==SymbolType.None) return;
      else if(type==SymbolType.Circle) {
        RectangleF symbolArea=new RectangleF(centre.X-size/2.0f,centre.Y-size/2.0f,size,size);
        if(fill!=null) graphics.FillEllipse(fill,symbolArea);
        if(border!=null && border.Width>0) graphics.DrawEllipse(border,symbolArea);
      } else if(type==SymbolType.Square) {
        // The square is truncated to whole pixels, so it can sit up to a pixel off centre, unlike
        // the circle.
        Rectangle symbolArea=new Rectangle((Int32)(centre.X-size/2.0f),(Int32)(centre.Y-size/2.0f),(Int32)size,(Int32)size);
        if(fill!=null) graphics.FillRectangle(fill,symbolArea);
        if(border!=null && border.Width>0) graphics.DrawRectangle(border,symbolArea);
      } else if(type==SymbolType.UpTriangle) {
        PointF[] vertices=new PointF[3];
        Single   radius=size/2.0f;
        Double   angle=Math.PI/6.0f;
        // Vertices lie on a circle of radius size/2 at ±30° below the centre. Screen Y points
        // down, so +sin places the base below the centre. Size 10 gives base corners at (±4.33,
        // +2.5) and the apex at (0, -5), an equilateral triangle.
        vertices[0].X=(Single)(centre.X-radius*Math.Cos(angle));
        vertices[0].Y=(Single)(centre.Y+radius*Math.Sin(angle));
        vertices[1].X=(Single)(centre.X+radius*Math.Cos(angle));
        vertices[1].Y=vertices[0].Y;
        vertices[2].X=centre.X;
        vertices[2].Y=centre.Y-size/2.0f;
        if(fill!=null) graphics.FillPolygon(fill,vertices);
        if(border!=null && border.Width>0) graphics.DrawPolygon(border,vertices);
      } else if(type==SymbolType.DownTriangle) {
        PointF[] vertices=new PointF[3];
        Single   radius=size/2.0f;
        Double   angle=Math.PI/6.0f;
        vertices[0].X=(Single)(centre.X-radius*Math.Cos(angle));
        // This mirrors the up triangle: the base sits above the centre and the apex points down.
        vertices[0].Y=(Single)(centre.Y-radius*Math.Sin(angle));
        vertices[1].X=(Single)(centre.X+radius*Math.Cos(angle));
        vertices[1].Y=vertices[0].Y;
        vertices[2].X=centre.X;
        vertices[2].Y=centre.Y+size/2.0f;
        if(fill!=null) graphics.FillPolygon(fill,vertices);
        if(border!=null && border.Width>0) graphics.DrawPolygon(border,vertices);
      }
    }
  }
}

using System.Collections.Generic;
using System.Linq;
using PNetJson;
using UnityEngine;

namespace Fungus.Glyphs
{
    /// <summary>
    /// A rune as strokes (figures) of points in a square of TextureSize, origin top-left, y down.
    /// Drawings are compared on a raster where strokes are TextureSize / Thick wide.
    /// </summary>
    public class Glyph
    {
        public class RasterizeParameters
        {
            /// <summary>
            /// The stroke width is the texture size divided by this.
            /// </summary>
            public float Thick = 10f;
        }

        /// <summary>
        /// Cells per side of the comparison raster.
        /// </summary>
        const int RasterSize = 64;

        private List<List<Vector2>> _figures = new List<List<Vector2>>();
        private float _tolerance;
        private bool[,] _thin;
        private bool[,] _thick;

        public float TextureSize { get; private set; }
        public RasterizeParameters RasterizeParams { get; private set; }

        public int Figures
        {
            get { return _figures.Count; }
        }

        /// <summary>
        /// Reads "size", "thick" and "figures" (arrays of {"x","y"} points).
        /// </summary>
        public Glyph(JSONValue json)
        {
            TextureSize = (float)json["size"];
            RasterizeParams = new RasterizeParameters() { Thick = (float)json["thick"] };
            foreach (var figure in json["figures"].Array)
            {
                _figures.Add(figure.Array.Select(p => new Vector2((float)p["x"], (float)p["y"])).ToList());
            }
        }

        /// <summary>
        /// An empty drawing with one open figure; points closer than tolerance to the last one
        /// are skipped.
        /// </summary>
        public Glyph(float size, float tolerance)
        {
            TextureSize = size;
            RasterizeParams = new RasterizeParameters();
            _tolerance = tolerance;
            _figures.Add(new List<Vector2>());
        }

        /// <summary>
        /// The figure's points divided by scale, e.g. scale = this size / canvas size gives canvas
        /// coordinates.
        /// </summary>
        public IEnumerable<Vector2> GetPoints(float scale, int figure)
        {
            return _figures[figure].Select(p => p / scale);
        }

        public void AddPoint(Vector2 point)
        {
            var figure = _figures[_figures.Count - 1];
            if (figure.Count > 0 && Vector2.Distance(figure[figure.Count - 1], point) < _tolerance)
            {
                return;
            }
            figure.Add(point);
        }

        public void AddFigure()
        {
            _figures.Add(new List<Vector2>());
        }

        /// <summary>
        /// Draws this glyph's strokes on its raster, thin and at stroke width, for Compare.
        /// </summary>
        public void Rasterize()
        {
            _thin = Draw(this, 1f);
            _thick = Draw(this, RasterSize / RasterizeParams.Thick);
        }

        /// <summary>
        /// Similarity from 0 to 1 of another drawing (scaled to this size) to this rasterized
        /// glyph: the share of the drawing lying on these strokes times the share of these strokes
        /// the drawing covers.
        /// </summary>
        public float Compare(Glyph other)
        {
            var otherThin = Draw(other, 1f);
            var otherThick = Draw(other, RasterSize / RasterizeParams.Thick);
            return Coverage(otherThin, _thick) * Coverage(_thin, otherThick);
        }

        /// <summary>
        /// Share of the set cells of a that are also set in b.
        /// </summary>
        static float Coverage(bool[,] a, bool[,] b)
        {
            int total = 0, hit = 0;
            for (int x = 0; x < RasterSize; x++)
            {
                for (int y = 0; y < RasterSize; y++)
                {
                    if (!a[x, y]) continue;
                    total++;
                    if (b[x, y]) hit++;
                }
            }
            return total > 0 ? (float)hit / total : 0;
        }

        /// <summary>
        /// Marks the cells within radius (in cells) of the glyph's strokes, sampled every half cell.
        /// </summary>
        static bool[,] Draw(Glyph glyph, float radius)
        {
            var raster = new bool[RasterSize, RasterSize];
            float scale = glyph.TextureSize / RasterSize;
            for (int fig = 0; fig < glyph.Figures; fig++)
            {
                var points = glyph.GetPoints(scale, fig).ToList();
                for (int i = 0; i < points.Count; i++)
                {
                    var from = points[i];
                    var to = i + 1 < points.Count ? points[i + 1] : from;
                    int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, to) * 2));
                    for (int s = 0; s <= steps; s++)
                    {
                        Stamp(raster, Vector2.Lerp(from, to, (float)s / steps), radius);
                    }
                }
            }
            return raster;
        }

        static void Stamp(bool[,] raster, Vector2 center, float radius)
        {
            int r = Mathf.CeilToInt(radius);
            int cx = Mathf.FloorToInt(center.x), cy = Mathf.FloorToInt(center.y);
            for (int x = cx - r; x <= cx + r; x++)
            {
                for (int y = cy - r; y <= cy + r; y++)
                {
                    if (x < 0 || y < 0 || x >= RasterSize || y >= RasterSize) continue;
                    if (Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), center) <= radius)
                    {
                        raster[x, y] = true;
                    }
                }
            }
        }
    }
}

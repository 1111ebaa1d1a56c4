/*
 * Describes a stamp-style promotion and derives its display state on each read. ListItemDiscount
 * builds one ItemDiscount per ProdNum position, dims the positions past Score and marks the last
 * position as the reward with its text. ColorImg takes the fill of the embedded SVG's first child
 * element, or falls back to Color darkened. ListItemDiscount reads ColorImg once per item, so
 * every read of the list parses the SVG again and returns a new collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using CaltaNia.Extensions;
using Xamarin.Forms;

namespace CaltaNia.Models
{
    public class Discount
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string GiftInfo { get; set; }
        public DateTime? StartDt { get; set; }
        public DateTime? EndDt { get; set; }
        public decimal? Percent { get; set; }
        public int ProdNum { get; set; }
        public int Score { get; set; }
        public string WinImgUrl { get; set; }
        public string ColorImg
        {
            get
            {
                string color = Color;

                try
                {
                    // The SVG path is taken only when ImgBase64 is set and ImgUrl contains "svg".
                    // A null ImgUrl with ImgBase64 set throws here, ends in the catch and falls
                    // back the same way as a non-SVG image.
                    if (this.ImgBase64 != null && this.ImgUrl.Contains("svg"))
                    {
                        var doc = new System.Xml.XmlDocument();

                        string svgData = Encoding.UTF8.GetString(Convert.FromBase64String(ImgBase64));
                        doc.LoadXml(svgData);
                        // Only the root element's first child is read. If it has no fill
                        // attribute, color stays null and the fallback below applies; malformed
                        // base64 or XML ends in the catch.
                        color = doc?.DocumentElement?.ChildNodes[0]?.Attributes?.GetNamedItem("fill")?.Value;
                    }
                    else
                    {
                        color = null;
                    }
                }
                catch (Exception ex)
                {
                    ex.RecordException();
                    color = null;
                }

                // The fallback parses Color as hex and lowers its luminosity by 0.2, so a
                // luminosity of 0.5 becomes 0.3 before the color is written back as hex.
                if (color == null)
                {
                    var colorData = Xamarin.Forms.Color.FromHex(Color);
                    colorData = colorData.AddLuminosity(-0.2);
                    color = colorData.ToHex();
                }
                return color;
            }
        }
        public string ImgUrl { get; set; }
        public string ImgBase64 { get; set; }
        public string GiftImgUrl { get; set; }
        public string GiftImgBase64 { get; set; }
        public string Color { get; set; }
        public string UserMessage { get; set; }
        /// <summary>
        /// Positions run from 1 to ProdNum, so a ProdNum of 0 or less yields an empty collection.
        /// </summary>
        public ObservableCollection<ItemDiscount> ListItemDiscount
        {
            get
            {
                // A Percent of exactly 100 selects the gift text for the last item instead of a
                // discount label.
                int endDiscount = 100;
                ObservableCollection<ItemDiscount> roundPoints = new ObservableCollection<ItemDiscount>();

                int opacityFull = 1;
                double opacityGray = 0.2;

                double opacityLast = 0.5;

                for (int i = 1; i <= this.ProdNum; i++)
                {
                    var roundPoint = new ItemDiscount()
                    {
                        IsBoldElement = true,
                        IsLastElement = false,
                        Opacity = opacityFull,
                        ImgSource = this.ImgBase64 != null ? "data:image/svg+xml;base64, " + this.ImgBase64 : this.ImgUrl,
                        IsMore6 = ProdNum > 7 ? true : false,
                        IsLessOrEqual3 = ProdNum <= 3 ? true : false,
                        LastElementColor = ColorImg
                    };

                    // With more than 7 positions, the items are split into two rows whose flex
                    // bases each add up to 98 %.
                    if (this.ProdNum > 7)
                    {
                        // ProdNum / 2 is integer division, so 9 positions give middle = 4.
                        var middle = Math.Truncate((double)(ProdNum / 2));
                        // With middle 4, this is 98 / 4 / 100 = 0.245, a relative basis for each
                        // of the first-row items.
                        var percentData = (float)(98 / middle) / 100;

                        if (i > middle)
                        {
                            // With 9 and middle 4 this is 98/5/100 = 0.196, so the second row
                            // fills 98 % as the first does.
                            percentData = 98f / Convert.ToInt32(ProdNum - middle) / 100;
                        }

                        roundPoint.Percent = new FlexBasis(percentData, true);
                    }

                    // Positions past Score are dimmed and not bold; with Score 3 of 6, positions 4
                    // and 5 are gray.
                    if (i > Score)
                    {
                        roundPoint.Opacity = opacityGray;
                        roundPoint.IsBoldElement = false;
                        roundPoint.IsLastElement = false;
                    }

                    // Runs after the Score check, so the last position always ends at opacity 0.5,
                    // whether or not Score reached it.
                    if (i == this.ProdNum)
                    {
                        roundPoint.Opacity = opacityLast;
                        roundPoint.IsBoldElement = false;
                        roundPoint.IsLastElement = true;

                        // A null Percent prints as 50 via the ?? fallback; 12.7 is truncated to
                        // "Скидка 12%"; exactly 100 gives "В подарок".
                        roundPoint.ItemText = Percent != endDiscount ? $"Скидка {Math.Truncate(Percent ?? 50)}%" : "В подарок";
                    }

                    roundPoints.Add(roundPoint);
                }


                return roundPoints;
            }
        }


    }
}

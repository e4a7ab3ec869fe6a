/*
 * Geographic point with latitude and longitude, plus tests for lying inside a polygon or inside a
 * bounding box.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Zennelix.Models
{
    public class Point
    {
        public double lat { get; set; } // latitude
        public double lng { get; set; } // longitude

        /// <summary>
        /// Even-odd ray casting: the result flips once for each polygon edge that crosses this
        /// point's latitude to the west of it. An empty list returns false.
        /// </summary>
        public bool IsInPolygon(List<Point> polygonVertex)
        {
            bool result = false;
            // j starts at the last vertex, so the first edge checked is the closing edge from the
            // last vertex back to the first.
            int j = polygonVertex.Count() - 1;
            for (int i = 0; i < polygonVertex.Count(); i++)
            {
                // One endpoint must be strictly below this latitude and the other at or above it,
                // so horizontal edges never pass and the division below never uses a zero
                // denominator.
                if ((polygonVertex[i].lat < this.lat && polygonVertex[j].lat >= this.lat) || (polygonVertex[j].lat < this.lat && polygonVertex[i].lat >= this.lat))
                {
                    // Longitude of the edge at this latitude; for square corners
                    // (0,0),(0,10),(10,10),(10,0) and point (5,5), only the edge at lng 0 lies
                    // west, so the result flips once and ends true.
                    if (polygonVertex[i].lng + (this.lat - polygonVertex[i].lat) / (polygonVertex[j].lat - polygonVertex[i].lat) * (polygonVertex[j].lng - polygonVertex[i].lng) < this.lng)
                    {
                        result = !result;
                    }
                }
                j = i;
            }
            return result;
        }

        public bool IsInRectangle(Bounds bounds)
        {
            // All four edges are inclusive, so a point exactly on a boundary counts as inside.
            return bounds.north >= this.lat && bounds.south <= this.lat && bounds.east >= this.lng && bounds.west <= this.lng;
        }

    }
}

/*
 * Stores one reading: a timestamp in D, a Mac string in M, an RSSI integer in R and a VID string
 * in V. The three-argument constructor sets V to an empty string. The parameterless constructor
 * leaves V null.
 */
using System;

namespace Garsaro.Model
{
    public class AssetRecord
    {
        public AssetRecord(DateTime date, string Mac, int RSSI, string VID)
        {
            this.D = date;
            this.M = Mac;
            this.V = VID;
            this.R = RSSI;
        }

        public AssetRecord(DateTime date, string Mac, int RSSI)
        {
            this.D = date;
            this.M = Mac;
            this.R = RSSI;
            V = "";
        }

        public AssetRecord()
        {
        }
        public string M { get; set; } //Mac
        public string V { get; set; } //VID
        public DateTime D { get; set; } //Date
        public int R { get; set; } //Rssi
    }
}

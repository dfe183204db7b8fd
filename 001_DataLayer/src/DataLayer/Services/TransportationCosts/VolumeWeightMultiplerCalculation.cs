/*
 * Maps a shipping method name to a fixed volume-weight multiplier, matched case-insensitively. A
 * null name is treated as courier, and an unknown name also gets courier's 250.
 */
using System;

namespace DataLayer.Services.TransportationCosts
{
    public class VolumeWeightMultiplerCalculation
    {
        public static int GetVolumeWeightMultiplier(string shippingMethod)
        {
            if (shippingMethod == null) shippingMethod = "courier";
            switch (shippingMethod.ToLower())
            {
                case "courier":
                    return 250;
                case "xpress":
                    return 200;
                case "air":
                    return 167;
                case "rail":
                    return 500;
                case "sea":
                    return 1000;
                default:
                    return 250;
            }
        }
    }
}

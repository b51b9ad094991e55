/*
 * Declares the three modes a lights zone controller uses.
 */
using GarriVel.GalraLix.Tools;
using LightFX;
using System.IO.Ports;

namespace GarriVel.GalraLix.Controller
{
    public enum LightsZoneControllerMode { Idle, Working, Disabling }
}

/*
 * Sends a lighting preview to a hardware device through the LightFX controller. The constructor
 * creates and initializes the controller, and Dispose releases it and clears the field, after
 * which Show does nothing. Show finds the device by its description text, sets the timing, queues
 * one light action per preview entry and then calls update so that the queued actions take effect
 * together.
 */
using System;
using System.Collections.Generic;
using GarriVel.GalraLix.Tools;
using LightFX;

namespace GarriVel.GalraLix.Editor
{
    public class PreviewManager : IDisposable
    {
        private LightFXController lightFX;

        public PreviewManager()
        {
            lightFX = new LightFXController(false, false);
            lightFX.LFX_Initialize();
        }

        public void Dispose()
        {
            if (lightFX == null)
                return;

            lightFX.LFX_Release();
            // Clearing the field makes a second Dispose, and any later Show, return without
            // touching the controller.
            lightFX = null;
        }

        public void Show(string device, List<PreviewData> list, int tempo)
        {
            if (lightFX == null)
                return;

            int deviceIndex = getDeviceIndex(device);

            if (deviceIndex == -1)
                return;

            // Timing is set once for the whole batch, before any action is queued.
            lightFX.LFX_SetTiming(tempo);
            list.ForEach(data => setLightInfo(deviceIndex, data));
            lightFX.LFX_Update();
        }

        private void setLightInfo(int deviceIndex, PreviewData data)
        {
            // Brightness entries send nothing to the device.
            if (data.ActionType == ActionEnum.Brightness)
                return;

            LightFX.LFX_ColorStruct primaryColorStruct =
                new LightFX.LFX_ColorStruct(data.PrimaryColor.A, data.PrimaryColor.R,
                                            data.PrimaryColor.G, data.PrimaryColor.B);
            LightFX.LFX_ColorStruct secondaryColorStruct;

            // Only a morph carries a real secondary colour. Other actions keep its alpha but send
            // zero red, green and blue.
            if (data.ActionType == ActionEnum.Morph)
                secondaryColorStruct = new LightFX.LFX_ColorStruct(data.SecondaryColor.A, data.SecondaryColor.R, data.SecondaryColor.G, data.SecondaryColor.B);
            else
                secondaryColorStruct = new LightFX.LFX_ColorStruct(data.SecondaryColor.A, 0x00, 0x00, 0x00);

            lightFX.LFX_SetLightActionColorExByID((uint)deviceIndex,
                                                  data.LightID, data.ActionType,
                                                  primaryColorStruct, secondaryColorStruct);
        }

        /// <summary>
        /// Returns the index of the first device whose description exactly equals the given text,
        /// or -1 when no device matches or none are reported.
        /// </summary>
        private int getDeviceIndex(string device)
        {
            uint deviceCount;
            lightFX.LFX_GetNumDevices(out deviceCount);

            for (uint deviceIndex = 0; deviceIndex < deviceCount; deviceIndex++)
            {
                System.Text.StringBuilder description;
                LFX_DeviceType deviceType;
                lightFX.LFX_GetDeviceDescription(deviceIndex, out description, 255, out deviceType);

                if (description.ToString() == device)
                    return (int)deviceIndex;
            }

            return -1;
        }
    }
}

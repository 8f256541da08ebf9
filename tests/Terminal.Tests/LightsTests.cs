/*
 * Checks that a green colour sent through the cabinet's light pipeline reaches both the simulator
 * window's lights panel and the native LED frame. The test opens the simulator on its own UI
 * thread and initializes the HAL with the "simulator" profile. It switches on the lights page's
 * auto-refresh and connects the light manager to the HAL's pattern-light controller. Then it sends
 * one colour and polls both outputs. The finally block tears down the scene objects, the HAL and
 * the window in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using com.telbeno.cabinet;
using com.telbeno.common.io;
using com.telbeno.hardware;
using HardwareSimulator;
using HardwareSimulator.lights;
using UnityEngine;
using Xunit;

namespace Terminal.Tests
{
    /// <summary>
    /// The bezel lights under the simulator profile, whose pattern lights name the Bradatec board,
    /// against the hardware simulator's own window.
    /// </summary>
    [Collection("Simulator ports")]
    public class LightsTests
    {
        /// <summary>The frame the LED adapter's stand-in shows.</summary>
        [DllImport("qled")]
        static extern uint qlcStandInFrame(byte[] frame, uint maxPixels);

        [Fact]
        public void ALightColourSetByTheCabinetReachesTheLedBoardAndTheSimulatorsLightsPanel()
        {
            MainTabController form = TestRun.OpenSimulator(out Thread ui);

            SimpleCabinetHAL hal = new SimpleCabinetHAL();
            Cabinet.HAL = hal;
            CabinetLightManager manager = null;
            CabinetLightController controller = null;
            try
            {
                // The test requires initialize to return an empty collection for the simulator
                // profile before any light work starts.
                Assert.Empty(hal.initialize(new IOEventManager(), "simulator", null));
                // Invoke runs the change on the form's UI thread, which owns the controls; All
                // walks the whole control tree to find the LightPage.
                form.Invoke((Action)(() => All(form).OfType<LightPage>().First().autorefresh.Checked = true));
                manager = Scene.Load<CabinetLightManager>();
                controller = Scene.Load<CabinetLightController>();
                // The manager can only be connected after initialize, because the pattern lights'
                // controller comes from the initialized HAL.
                manager.Initialize(hal.patternlights.getLightController());

                new GameObject("Light clip").AddComponent<CabinetLightDataSender>()
                    .SendLightData(new LightColorData { color = Color.green }, 2, EStripeType.Top);

                // Polls for up to 10 s until entry 2 of the panel's lights reads as the RGB triple
                // 0,255,0.
                Assert.True(Engine.Run(() => MainTabController.lights[2].SequenceEqual(new[] { 0, 255, 0 }), TimeSpan.FromSeconds(10)), "panel not lit");
                byte[] frame = new byte[9];
                // Nine bytes hold three 3-byte pixels, and the call must report 3.
                Assert.Equal(3u, qlcStandInFrame(frame, 3));
                // Pixel 2 occupies bytes 6 to 8, so green shows as 0,255,0 there while pixels 0
                // and 1 stay all zero.
                Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 255, 0 }, frame);
            }
            finally
            {
                // manager and controller stay null if a Scene.Load threw, hence the null checks.
                if (manager != null) UnityEngine.Object.Destroy(manager.gameObject);
                if (controller != null) UnityEngine.Object.Destroy(controller.gameObject);
                hal.dispose();
                form.Invoke((Action)(() => form.Close()));
                // The join is bounded to 10 s so a UI thread that never exits cannot hang the run.
                ui.Join(10000);
            }
        }

        /// <summary>
        /// Depth-first: each control is followed by all of its descendants.
        /// </summary>
        static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}

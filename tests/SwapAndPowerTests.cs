/*
 * Plays command scripts that switch on swap mode, aim with mouse positions and clicks, and cycle
 * actor powers with Tab, then checks the status lines, the sound names and the power sprites shown
 * on each actor.
 */
using UnityEngine;
using Xunit;

namespace Transfer.Tests
{
    public class SwapAndPowerTests : Scene
    {
        /// <summary>
        /// Reads the name of the sprite a PowerDisplay shows, which the tests expect to equal the
        /// power's name.
        /// </summary>
        private static string Shown(PowerDisplay powerDisplay)
        {
            return powerDisplay.GetComponent<SpriteRenderer>().sprite.name;
        }

        [Fact]
        public void SwapModeTradesPowersWithTheTargetOutsideTheStaticField()
        {
            // Mouse button 1 toggles swap mode and button 0 swaps with the current target; the
            // second attempt is made from x 14.
            string output = Play("click 1", "right 3", "wait 30", "mouse 576 232", "click 0",
                "goto protagonist 14 1", "click 1", "mouse 832 264", "click 0", "click 1");
            string[] status = Status(output);

            Assert.Contains("vel (0.00, 0.00) hearts 3/3 power Block state protagonist_swap swap on target -", status[2]);
            Assert.Contains("sound TransferStart", output);
            Assert.Contains("sound TransferLoop", output);
            Assert.Contains("target walker", status[4]);
            Assert.Contains("power Walk state protagonist_idle", status[5]);
            Assert.Contains("walker Block", status[5]);
            Assert.Contains("swap off target -", status[6]);
            // The newline keeps this from matching TransferStart or TransferLoop, which share the
            // prefix.
            Assert.Contains("sound Transfer\n", output);
            Assert.Equal("Walk", Shown(Find<Protagonist>("protagonist").powerDisplay));
            Assert.Equal("Block", Shown(Find<TransferActor>("walker").powerDisplay));
            Assert.Contains("swap on target - ", status[8]);
            // The attempt from x 14 trades nothing: the protagonist keeps Walk and the statue
            // stays None.
            Assert.Contains("power Walk state protagonist_swap swap on target -", status[9]);
            Assert.Contains("statue None", status[9]);
            Assert.Contains("power Walk state protagonist_idle", status[10]);
        }

        [Fact]
        public void CrosshairNeedsTheTargetNearBothTheProtagonistAndTheMouse()
        {
            // Only at x 592 does the crosshair pick the walker; 704 and 624 give no target.
            string[] status = Status(Play("click 1", "mouse 704 232", "mouse 624 232", "mouse 592 232"));

            Assert.Contains("target -", status[2]);
            Assert.Contains("target -", status[3]);
            Assert.Contains("target walker", status[4]);
        }

        [Fact]
        public void ActorsBehaveByTheirPowersAndTabCyclesThem()
        {
            string output = Play("goto box 10 3", "goto box 10 1", "goto walker 1.5 1", "wait 1", "key Tab", "wait 1",
                "goto spikes 12 2", "goto walker 12 1.05", "wait 1", "key Tab");
            string[] status = Status(output);

            // The first status line, printed before any command, shows each actor's starting power
            // and body: the spikes and the statue are kinematic, and the statue has gravity 0.
            Assert.Contains("walker Walk hp 3 state actor_walk vel (-2.00, 0.00) gravity 1 dynamic", status[0]);
            Assert.Contains("spikes Spikes hp 3 state actor_spikes vel (0.00, 0.00) gravity 1 kinematic", status[0]);
            Assert.Contains("box Block hp 3 state actor_block vel (0.00, 0.00) gravity 1 dynamic", status[0]);
            Assert.Contains("statue None hp 3 state actor_none vel (0.00, 0.00) gravity 0 kinematic", status[0]);
            // The search starts at the first command's status line, so the Bump sound must come
            // after it.
            Assert.Contains("sound Bump", output.Substring(output.IndexOf(status[1])));
            Assert.Contains("walker Walk hp 3 state actor_walk vel (2.00, 0.00)", status[4]);
            Assert.Contains("walker Fly hp 3 state actor_fly vel (0.00, 2.00)", status[6]);
            Assert.Contains("spikes Gimmick", status[6]);
            Assert.Contains("walker Fly hp 3 state actor_fly vel (0.00, -2.00)", status[9]);
            Assert.Contains("walker Spikes", status[10]);
            Assert.Contains("spikes None", status[10]);
            Assert.Contains("box Fly", status[10]);
        }

        [Fact]
        public void WalkerTurnsAtAHeavyColliderButNotAtALightOne()
        {
            string[] status = Status(Play("goto walker 10.95 1", "wait 1", "goto walker 3.75 1", "wait 1"));

            Assert.Contains("walker Walk hp 3 state actor_walk vel (-2.00, 0.00)", status[2]);
            Assert.Contains("walker Walk hp 3 state actor_walk vel (2.00, 0.00)", status[4]);
        }
    }
}

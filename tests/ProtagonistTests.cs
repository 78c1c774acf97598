/*
 * Plays command scripts against the example level and checks the protagonist's movement, pushing
 * and the level keys through the printed status lines and sound names.
 */
using Xunit;

namespace Transfer.Tests
{
    public class ProtagonistTests : Scene
    {
        [Fact]
        public void ProtagonistWalksAndJumpsFromTheGround()
        {
            string output = Play("right 3", "wait 1", "jump");
            string[] status = Status(output);

            Assert.Contains("vel (5.00, 0.00) hearts 3/3 power Block state protagonist_walk", status[1]);
            Assert.Contains("sound Footsteps", output);
            Assert.Contains("state protagonist_idle", status[2]);
            // Jumping keeps the horizontal speed of 5 and adds an upward speed of 8.
            Assert.Contains("vel (5.00, 8.00)", status[3]);
            Assert.Contains("sound PlayerJump", output);
        }

        [Fact]
        public void ProtagonistIsStoppedByAWallAndCannotJumpInTheAir()
        {
            string output = Play("goto protagonist 18.72 1", "right 2", "goto protagonist 3 4", "jump");
            string[] status = Status(output);

            // Moving right from x 18.72 leaves the protagonist at 18.72 with zero velocity: the
            // wall stops it.
            Assert.Contains("protagonist (18.72, 1.00) vel (0.00, 0.00)", status[2]);
            Assert.Contains("vel (0.00, 0.00)", status[4]);
            Assert.DoesNotContain("PlayerJump", output);
        }

        [Fact]
        public void ProtagonistPushesALightObjectOnlyFromTheGround()
        {
            // The same push is tried standing at y 1 and raised to y 1.5; only the first moves at
            // speed 5.
            string[] status = Status(Play("goto protagonist 9.3 1", "right 2", "goto protagonist 9.3 1.5", "right 2"));

            Assert.Contains("vel (5.00, 0.00)", status[2]);
            Assert.Contains("state protagonist_push_start", status[2]);
            Assert.Contains("vel (0.00, 0.00)", status[4]);
        }

        [Fact]
        public void LevelKeysRestartAdvanceWrapReturnAndQuit()
        {
            string[] status = Status(Play("finish", "wait 52", "key R", "wait 55", "key K", "key K", "key P", "key Escape", "wait 1"));

            Assert.Contains("level 0 | protagonist (3.00, 1.00) vel (0.00, 0.00) hearts 3/3 power Block state protagonist_finish", status[1]);
            Assert.Contains("level 1", status[2]);
            Assert.Contains("level 1 | protagonist (3.00, 1.00) vel (0.00, 0.00) hearts 3/3 power Block state protagonist_death", status[3]);
            Assert.Contains("level 1", status[4]);
            Assert.Contains("state protagonist_idle", status[4]);
            Assert.Contains("level 0", status[5]);
            Assert.Contains("level 1", status[6]);
            Assert.Contains("level 0", status[7]);
            // Nine status lines for nine commands, one of them printed before any command, means
            // one command prints no status line.
            Assert.Equal(9, status.Length);
        }
    }
}

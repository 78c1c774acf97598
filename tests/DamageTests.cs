/*
 * Checks how damage flows from the spikes actor: played command scripts show the protagonist
 * losing a heart per hit until it dies and the level reloads, and a walker losing health until it
 * is destroyed, judged by the status lines and sound output. The last test loads the level, then
 * runs frames directly, switching the spikes' damage source to show which receiver's mask each
 * source is read against.
 */
using UnityEngine;
using Xunit;

namespace Transfer.Tests
{
    public class DamageTests : Scene
    {
        [Fact]
        public void SpikesHurtTheProtagonistOncePerBlinkUntilItDiesAndTheLevelReloads()
        {
            string output = Play("goto protagonist 11.3 1", "wait 2", "wait 100", "wait 60", "wait 150", "wait 60");
            string[] status = Status(output);

            Assert.Contains("hearts 2/3 power Block state protagonist_hurt", status[2]);
            Assert.Contains("sound PlayerHurt", output);
            Assert.Contains("hearts 2/3", status[3]);
            Assert.Contains("hearts 1/3", status[4]);
            Assert.Contains("hearts 0/3 power Block state protagonist_death", status[5]);
            Assert.Contains("sound PlayerDeath", output);
            Assert.Contains("protagonist (3.00, 1.00) vel (0.00, 0.00) hearts 3/3", status[6]);
        }

        [Fact]
        public void SpikesHurtAnActorWhoseMaskHoldsContactUntilItIsDestroyed()
        {
            string output = Play("goto box 12.9 1", "goto walker 11.1 1", "wait 2", "wait 100", "wait 154", "wait 30");
            string[] status = Status(output);

            Assert.Contains("box Block hp 3", status[3]);
            Assert.Contains("walker Walk hp 2", status[3]);
            Assert.Contains("walker Walk hp 2", status[4]);
            Assert.Contains("walker Walk hp 0 state actor_death", status[5]);
            // Splitting on the sound gives one more piece than it occurs, so 2 pieces mean the
            // death sound played exactly once.
            Assert.Equal(2, output.Split("sound EnemyDeath").Length);
            Assert.Contains("walker gone", status[6]);
        }

        [Fact]
        public void DamageReadsTheMaskOfItsSourceAndTheProtagonistIgnoresAllies()
        {
            Play();
            TransferActor spikes = Find<TransferActor>("spikes");
            TransferActor walker = Find<TransferActor>("walker");
            Protagonist protagonist = Find<Protagonist>("protagonist");
            walker.allyDamageMask = walker.enemyDamageMask = DamageType.Bullet;
            walker.transform.position = new Vector3(11.1f, 1);
            protagonist.transform.position = new Vector3(12.7f, 1);

            // the walker's environment mask alone holds Contact
            string health = "";
            foreach (DamageSource source in new[] { DamageSource.Ally, DamageSource.Enemy, DamageSource.Environment })
            {
                spikes.damageSourceType = source;
                Engine.RunFrame();
                Engine.RunFrame();
                health += walker.health + "," + protagonist.health + " ";
            }

            // Health accumulates over the three passes: Ally hurts neither, Enemy takes the
            // protagonist from 3 to 2, and Environment takes the walker from 3 to 2.
            Assert.Equal("3,3 3,2 2,2 ", health);
        }
    }
}

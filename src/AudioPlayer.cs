using UnityEngine;

namespace Transfer
{
    /// <summary>
    /// Scene object holding one clip per Clip value and a source for one-shots, served statically.
    /// </summary>
    public class AudioPlayer : MonoBehaviour
    {
        public enum Clip
        {
            Spawn,
            TransferStart,
            TransferLoop,
            Transfer,
            PlayerJump,
            PlayerHurt,
            PlayerDeath,
            Footsteps,
            EnemyDeath,
            Bump
        }

        private static AudioPlayer instance;

        // indexed by Clip
        public AudioClip[] clips;
        public AudioSource audioSource;

        public void Awake()
        {
            instance = this;
        }

        public static AudioClip GetClip(Clip clip)
        {
            return instance.clips[(int)clip];
        }

        public static void Play(Clip clip)
        {
            instance.audioSource.PlayOneShot(GetClip(clip));
        }
    }
}

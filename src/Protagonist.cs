/*
 * Drives the player character each frame: Update handles debug keys, applies queued damage and
 * runs the power-swap mode, and only then moves the body if movement is enabled. Swap mode and
 * movement are coupled through the enabled and swapping flags, so movement stops while aiming and
 * enable() cannot undo that until EndSwap has cleared swapping. Animation state is pushed into
 * ProtagonistAnimator through its setters and Interrupt, and health changes are mirrored to the
 * stats display.
 */
using UnityEngine;
using System.Collections;

namespace Transfer {

    public class Protagonist : MonoBehaviour {
        // Internal Components
        private Transform transform;
        private Rigidbody2D rigidbody2d;

        // State Machine
        private Animator animator;
        private ProtagonistAnimator protagonistAnimator;

        // Gameplay
        public GameObject body;
        public PowerDisplay powerDisplay;
        public TouchDetector touchDetector;
        public ColliderInfo colliderInfo;
        public GameObject crosshair;
        public GameObject radiusDisplay;
        public StatsDisplay statsDisplay;

        public float jumpVelocity;
        public float movementSpeed;
        public int maxHealth;
        public int health;
        public Power power;
        public float transferRadius;
        public float mouseTransferRadius;

        public AudioSource audioSource;

        /// <summary>
        /// Gates UpdateMovement only; damage and swap input keep running while it is false.
        /// </summary>
        private bool enabled;
        private bool invincible;
        private bool swapping;

        public void disable() {
            enabled = false;
        }

        public void enable() {
            // A swap in progress overrides enabling, so callers cannot restore movement mid-swap.
            if (!swapping) {
                enabled = true;
            }
        }

        public void Awake() {
            transform = GetComponent<Transform>();
            rigidbody2d = GetComponent<Rigidbody2D>();
            animator = GetComponent<Animator>();
            protagonistAnimator = animator.GetBehaviour<ProtagonistAnimator>();
            audioSource = GetComponent<AudioSource>();

            enabled = true;
            invincible = false;
            swapping = false;

            // Scales the radius marker uniformly by transferRadius / 0.875; a radius of 3.5 gives
            // scale 4.
            radiusDisplay.transform.localScale = new Vector3(transferRadius / 0.875f, transferRadius / 0.875f, transferRadius / 0.875f);
        }

        public void Start() {
            protagonistAnimator.Init(animator);
            statsDisplay.SetMaxHealth(maxHealth);
            statsDisplay.SetHealth(health);
            AudioPlayer.Play(AudioPlayer.Clip.Spawn);
        }

        public void SetPower(Power newPower) {
            power = newPower;
            powerDisplay.DisplayPower(newPower);
        }

        public void BeginSwap() {
            protagonistAnimator.SetSwapping(true);
            swapping = true;
            disable();

            // Starts the TransferStart clip; once it ends, UpdateSwapping replaces it with the
            // loop clip.
            audioSource.clip = AudioPlayer.GetClip(AudioPlayer.Clip.TransferStart);
            audioSource.Play();
        }

        public void EndSwap() {
            protagonistAnimator.SetSwapping(false);
            // Cleared before enable() is called, since enable() is ignored while swapping is true.
            swapping = false;
            enable();

            audioSource.Stop();
        }

        public void BecomeInvincible() {
            StartCoroutine(AnimateInvincibility());
        }

        /// <summary>
        /// Hides and shows the Render child eight times, 0.1 s off and 0.2 s on, so invincibility
        /// lasts about 2.4 s before being cleared.
        /// </summary>
        public IEnumerator AnimateInvincibility() {
            GameObject render = body.transform.FindChild("Render").gameObject;

            for (int i = 0; i < 8; ++i) {
                render.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                render.SetActive(true);
                yield return new WaitForSeconds(0.2f);
            }

            invincible = false;
        }

        public void Die() {
            Application.LoadLevel(Application.loadedLevel);
        }

        /// <summary>
        /// At most one non-ally hit counts per call: the first applies its amount, sets invincible
        /// and breaks, so later entries are skipped. Once health is at or below zero, nothing more
        /// is applied. The list is cleared either way, so hits blocked by invincibility are
        /// discarded rather than deferred.
        /// </summary>
        public void EvaluateDamage() {
            foreach (Damage damage in colliderInfo.accumulatedDamage) {
                if (damage.source == DamageSource.Ally || invincible) {
                    continue;
                }

                if (health > 0) {
                    health -= damage.amount;
                    statsDisplay.SetHealth(health);

                    invincible = true;

                    // A hit of 3 at health 2 leaves -1 and plays the death state; health can go
                    // below zero.
                    if (health <= 0) {
                        AudioPlayer.Play(AudioPlayer.Clip.PlayerDeath);

                        protagonistAnimator.Interrupt("protagonist_death");
                    }
                    else {
                        AudioPlayer.Play(AudioPlayer.Clip.PlayerHurt);

                        protagonistAnimator.Interrupt("protagonist_hurt");
                    }

                    break;
                }
            }

            colliderInfo.accumulatedDamage.Clear();
        }

        public void UpdateMovement() {
            // Cache velocity
            Vector2 velocity = rigidbody2d.velocity;

            // Jumping
            protagonistAnimator.SetJumping(!touchDetector.isTouchingDown);

            // Jumping is allowed when grounded or when wedged between walls on both sides.
            bool canJump = (touchDetector.isTouchingDown || (touchDetector.isTouchingLeft && touchDetector.isTouchingRight));
            if (canJump && Input.GetAxis("Jump") > 0) {
                AudioPlayer.Play(AudioPlayer.Clip.PlayerJump);

                velocity.y = jumpVelocity;
            }

            // Horizontal movement
            float movement = Input.GetAxis("Horizontal");

            // A 0.05-unit probe at height 0.41: when facing is true, it starts 0.25 left of the
            // origin and points right; otherwise it starts 0.25 right and points left.
            RaycastHit2D pushTest = Physics2D.Raycast(new Vector2((touchDetector.facing ? -1 : 1) * 0.25f + transform.position.x, 0.41f + transform.position.y), touchDetector.facing ? (Vector2.right) : (-Vector2.right), 0.05f);
            bool isPushing = false;
            if (pushTest.collider != null) {
                ColliderInfo colliderInfo = pushTest.collider.gameObject.GetComponent<ColliderInfo>();
                // Pushing needs a non-heavy ColliderInfo, ground contact and input past the 0.1
                // dead zone.
                if (colliderInfo != null && !colliderInfo.heavy && touchDetector.isTouchingDown && Mathf.Abs(movement) > 0.1f) {
                    isPushing = true;
                }
            }

            ColliderInfo rightColliderInfo = touchDetector.GetRight<ColliderInfo>();
            ColliderInfo leftColliderInfo = touchDetector.GetLeft<ColliderInfo>();

            if (touchDetector.isTouchingRight == true) {
                // Motion into a wall is cut unless the wall has a non-heavy ColliderInfo and the
                // player is grounded; input 0.8 against a heavy right wall becomes min(0, 0.8) =
                // 0, while -0.8 away from it passes.
                if (rightColliderInfo == null || rightColliderInfo.heavy || (!rightColliderInfo.heavy && !touchDetector.isTouchingDown)) {
                    movement = Mathf.Min(0, movement);
                }
            }
            if (touchDetector.isTouchingLeft == true) {
                if (leftColliderInfo == null || leftColliderInfo.heavy || (!leftColliderInfo.heavy && !touchDetector.isTouchingDown)) {
                    movement = Mathf.Max(0, movement);
                }
            }

            protagonistAnimator.SetPushing(isPushing);

            // Input within ±0.1 counts as standing still, and the x velocity is then left as the
            // physics body had it.
            if (Mathf.Abs(movement) > 0.1f) {
                velocity.x = movement * movementSpeed;

                protagonistAnimator.SetMoving(true);
                touchDetector.SetFacing(movement < 0);
                // Flips the body by the sign of its x scale, keeping the scale's magnitude.
                body.transform.localScale = new Vector3(Mathf.Sign(movement) * Mathf.Abs(body.transform.localScale.x), body.transform.localScale.y, body.transform.localScale.z);

                if (touchDetector.isTouchingDown) {
                    // The footstep clip is set only if another clip is loaded, then played only
                    // when silent, so it runs on without restarting every frame.
                    if (audioSource.clip != AudioPlayer.GetClip(AudioPlayer.Clip.Footsteps)) {
                        audioSource.clip = AudioPlayer.GetClip(AudioPlayer.Clip.Footsteps);
                    }

                    if (!audioSource.isPlaying) {
                        audioSource.Play();
                    }
                }
            }
            else {
                // Stops whatever clip is playing; swap audio is unaffected because this method
                // does not run while swapping.
                audioSource.Stop();

                protagonistAnimator.SetMoving(false);
            }

            rigidbody2d.velocity = velocity;
        }

        public void UpdateSwapping() {
            if (swapping) {
                radiusDisplay.SetActive(true);
                crosshair.SetActive(true);

                Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                mousePosition.z = 0;

                // The target is the transferrable nearest the cursor, accepted only if it is
                // within transferRadius of the player and mouseTransferRadius of the cursor.
                Transferrable transferrable = TransferManager.GetNearestTransferrable(new Vector2(mousePosition.x, mousePosition.y), false);
                if (transferrable && (transform.position - transferrable.transform.position).magnitude <= transferRadius && (mousePosition - transferrable.transform.position).magnitude <= mouseTransferRadius) {
                    crosshair.transform.position = transferrable.transform.position;

                    if (Input.GetMouseButtonDown(0)) { // left click
                        // Exchanges powers through a temporary: the target receives the player's
                        // old power and the player takes the target's.
                        Power tempPower = transferrable.GetPower();
                        transferrable.SetPower(power);
                        SetPower(tempPower);
                        EndSwap();
                        AudioPlayer.Play(AudioPlayer.Clip.Transfer);
                    }
                }
                else {
                    crosshair.SetActive(false);
                }

                // swapping is rechecked because a left click above may have just ended the swap;
                // when TransferStart finishes, TransferLoop is started and is restarted whenever
                // it ends.
                if (swapping && !audioSource.isPlaying) {
                    audioSource.clip = AudioPlayer.GetClip(AudioPlayer.Clip.TransferLoop);
                    audioSource.Play();
                }

                // Right click toggles: it cancels here, and the else branch starts a swap, never
                // both in one frame.
                if (Input.GetMouseButtonDown(1)) { // right click
                    EndSwap();
                }
            }
            else {
                radiusDisplay.SetActive(false);
                crosshair.SetActive(false);

                if (Input.GetMouseButtonDown(1)) { // right click
                    BeginSwap();
                }
            }
        }

        public void Update() {
            if (Input.GetKeyDown(KeyCode.R)) { // restart
                // Plays the death state without touching health, and sets invincible so no damage
                // is applied meanwhile.
                protagonistAnimator.Interrupt("protagonist_death");
                invincible = true;
            }

            if (Input.GetKeyDown(KeyCode.P)) { // back to first level
                Application.LoadLevel(0);
            }

            if (Input.GetKeyDown(KeyCode.Escape)) { // quit
                Application.Quit();
            }

            if (Input.GetKeyDown(KeyCode.K)) {
                AdvanceLevel();
            }

            // Evaluate damage
            EvaluateDamage();

            // Swapping
            UpdateSwapping();

            // Checked after swapping, so right click still works while movement is disabled.
            if (!enabled) {
                return;
            }

            UpdateMovement();
        }

        public void FinishLevel() {
            protagonistAnimator.Interrupt("protagonist_finish");
        }

        public void AdvanceLevel() {
            // Wraps to the first scene after the last: with 5 scenes, index 4 goes to 0.
            Application.LoadLevel((Application.loadedLevel + 1) % Application.levelCount);
        }
    }

}

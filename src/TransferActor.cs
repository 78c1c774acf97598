using System.Collections;
using UnityEngine;

namespace Transfer
{
    /// <summary>
    /// Character whose behaviour each frame follows its current power, with damage filtered by
    /// source and type masks.
    /// </summary>
    public class TransferActor : Transferrable
    {
        // renderer, animation
        protected new Transform transform;
        protected Rigidbody2D rigidbody2d;
        protected Animator animator;
        protected StateMachineController stateMachineController;

        // containers
        public GameObject body;
        public PowerDisplay powerDisplay;

        // script containers
        public TouchDetector touchDetector;
        public ColliderInfo colliderInfo;

        // power properties
        public float jumpVelocity;
        public float movementSpeed;
        /// <summary>
        /// In UpdateWalk and UpdateFly the false value moves right or up and true moves left or
        /// down.
        /// </summary>
        public bool movementDirection;   // right is false, left is true

        // power
        public Power power;

        // health
        public int maxHealth;
        public int health;
        public DamageSource damageSourceType;
        [EnumMask]
        public DamageType allyDamageMask;
        [EnumMask]
        public DamageType enemyDamageMask;
        [EnumMask]
        public DamageType environmentDamageMask;

        // actions
        public float fireRate;

        // state
        protected bool enabled;
        protected bool invincible;
        private bool pushing;
        private Coroutine periodicAttackCoroutine;
        private bool groundedLastFrame;

        public TransferActor()
        {

        }

        /// <summary>
        /// Velocity is cleared and the inactive physics applied right away, not only on the next
        /// Update.
        /// </summary>
        public void disable()
        {
            rigidbody2d.velocity = Vector2.zero;
            UpdateInactive();

            enabled = false;
        }

        public void enable()
        {
            enabled = true;
        }

        public void Awake()
        {
            // initialize components
            transform = GetComponent<Transform>();
            rigidbody2d = GetComponent<Rigidbody2D>();
            animator = GetComponent<Animator>();
            stateMachineController = animator.GetBehaviour<StateMachineController>();

            // initialize state
            enabled = true;
        }

        public void Start()
        {
            stateMachineController.Init(animator);

            // Applies the serialized starting power so the state machine, display and attack
            // coroutine match it.
            SetPower(this.power);
        }

        IEnumerator PeriodicAttack()
        {
            // perform actions periodically at the same interval
            while (true)
            {
                yield return new WaitForSeconds(fireRate);
                PerformAttack();
            }
        }

        // clears our current attack state machines, and attaches a new one
        void SetAttackCoroutine()
        {
            // clean up potential wait state machine
            if (periodicAttackCoroutine != null)
            {
                StopCoroutine(periodicAttackCoroutine);
                periodicAttackCoroutine = null;
            }

            // start a new wait state machine
            if (CheckShouldAttack())
            {
                // The coroutine is started only when CheckShouldAttack is true at the moment the
                // power changes, not re-checked later.
                periodicAttackCoroutine = StartCoroutine(PeriodicAttack());
            }
        }

        // State Machine state

        public override bool IsTransferrable()
        {
            return enabled;
        }

        public override Power GetPower()
        {
            return this.power;
        }

        // NOTE this function should never be called from within a state
        // the state machines work off of yield, and return to Update()
        // there is no guarantee that we will continue where we left off.
        public override void SetPower(Power newPower)
        {
            this.power = newPower;
            this.stateMachineController.Transition();

            powerDisplay.DisplayPower(newPower);
            SetAttackCoroutine();

            // reorient ourselves towards protagonist
            if (newPower == Power.Walk)
            {
                // Throws if the scene has no Protagonist.
                var p = FindObjectOfType<Protagonist>();
                this.movementDirection = (p.transform.position.x < this.transform.position.x);
            }
        }

        public override ColliderInfo GetColliderInfo()
        {
            return colliderInfo;
        }

        // override this method to dictate if we should be performing attacks currently
        public virtual bool CheckShouldAttack()
        {
            return false;
        }

        // perform an action
        public virtual void PerformAttack()
        {
            
        }
        
        // apply received damage assigned to colliders
        public void EvaluateDamage()
        {
            // Only damage whose type bit is in the mask for its source is applied; the list is
            // cleared afterwards either way.
            foreach(Damage damage in colliderInfo.accumulatedDamage)
            {
                switch(damage.source)
                {
                    case DamageSource.Ally:
                        if((allyDamageMask & damage.type) != 0)
                        {
                            ReceiveDamage(damage);
                        }
                        break;
                    case DamageSource.Enemy:
                        if ((enemyDamageMask & damage.type) != 0)
                        {
                            ReceiveDamage(damage);
                        }
                        break;
                    case DamageSource.Environment:
                        if ((environmentDamageMask & damage.type) != 0)
                        {
                            ReceiveDamage(damage);
                        }
                        break;
                    default:
                        Debug.LogWarning("Damage evaluated without valid damage source");
                        break;
                }
            }
            colliderInfo.accumulatedDamage.Clear();
        }

        /// <summary>
        /// Blinks the render child 8 times over 2.4 seconds, then ends invincibility.
        /// </summary>
        public IEnumerator AnimateInvincibility()
        {
            GameObject render = body.transform.FindChild("Render").gameObject;
            for(int i = 0; i < 8; i ++)
            {
                render.SetActive(false);
                yield return new WaitForSeconds(0.1f);
                render.SetActive(true);
                yield return new WaitForSeconds(0.2f);
            }
            invincible = false;
        }

        public virtual void ReceiveDamage(Damage damage)
        {
            if(invincible)
            {
                return;
            }

            // Damage at zero or below health is ignored, so the death transition happens once.
            if(health > 0)
            {
                health -= damage.amount;
                if(health <= 0)
                {
                    // Dying does not destroy the object; the state machine transition leads to
                    // Die.
                    AudioPlayer.Play(AudioPlayer.Clip.EnemyDeath);

                    // stop attacking
                    if (periodicAttackCoroutine != null)
                    {
                        StopCoroutine(periodicAttackCoroutine);
                    }
                    stateMachineController.Transition();
                }
                else
                {
                    // blink for a while, be invincible
                    invincible = true;
                    StartCoroutine(AnimateInvincibility());
                }
            }
        }

        public virtual void Die()
        {
            Destroy(gameObject);
        }

        // dead/disabled/transferred
        public virtual void UpdateInactive()
        {
            // remove velocity
            this.rigidbody2d.velocity = Vector2.zero;

            // remove gravity
            this.rigidbody2d.gravityScale = 0;

            // disable physics influence
            rigidbody2d.isKinematic = true;

            // nothing touches us
            colliderInfo.heavy = true;
        }

        // platform enemy
        public virtual void UpdateBlock()
        {
            // apply gravity
            this.rigidbody2d.gravityScale = 1;

            // enable physics influence
            rigidbody2d.isKinematic = false;

            // nothing touches us
            colliderInfo.heavy = false;

            // check bounce
            if (!groundedLastFrame && touchDetector.isTouchingDown)
            {
                AudioPlayer.Play(AudioPlayer.Clip.Bump);
            }
        }

        // walking non-player character
        public virtual void UpdateWalk()
        {
            // apply gravity
            this.rigidbody2d.gravityScale = 1;

            // enable physics influence
            this.rigidbody2d.isKinematic = false;

            // physics touch us, but we don't (we don't detect if they are touching us)
            colliderInfo.heavy = true;

            // new velocity (only for y)
            Vector2 newVelocity = new Vector2(0, rigidbody2d.velocity.y);

            // walk in direction
            ColliderInfo touchingRightCollider = touchDetector.GetRight<ColliderInfo>();
            ColliderInfo touchingLeftCollider = touchDetector.GetLeft<ColliderInfo>();
            // A hit without ColliderInfo counts as a wall, as does a heavy one; a light one (a
            // block) does not.
            bool touchingRight = touchDetector.isTouchingRight && (!touchingRightCollider || touchingRightCollider.heavy);
            bool touchingLeft = touchDetector.isTouchingLeft && (!touchingLeftCollider || touchingLeftCollider.heavy);
            // True when the next step is blocked by a light collider, e.g. a block that may fall
            // or be destroyed.
            bool fallingLeft = (!movementDirection && touchingRightCollider && !touchingRightCollider.heavy) || (movementDirection && touchingLeftCollider && !touchingLeftCollider.heavy);
            if ((movementDirection && touchingLeft) || (!movementDirection && touchingRight))
            {
                movementDirection = !movementDirection;
            }

            // move, flip if we hit a wall
            bool reverseSprite = false;
            if (!movementDirection && !touchingRight)
            {
                newVelocity.x += movementSpeed;
                reverseSprite = false;
            }
            if (movementDirection && !touchingLeft)
            {
                newVelocity.x -= movementSpeed;
                reverseSprite = true;
            }

            // negate movement if we're falling and not touching ground
            if (fallingLeft && !touchDetector.isTouchingDown)
            {
                newVelocity.x = 0;
                fallingLeft = false;
            }

            // turn around if we're on a block that can be destroyed
            if (fallingLeft)
            {
                // Turns back only once pushing against the block has stopped the body.
                if (Mathf.Abs(rigidbody2d.velocity.x) < 0.01f)
                {
                    movementDirection = !movementDirection;
                    reverseSprite = !reverseSprite;
                }
            }

            // touch detector facing
            touchDetector.SetFacing(reverseSprite);

            // reverse sprite
            body.transform.localScale = new Vector3((reverseSprite ? -1 : 1) * Mathf.Abs(body.transform.localScale.x), body.transform.localScale.y, body.transform.localScale.z);

            rigidbody2d.velocity = newVelocity;
        }

        public virtual void UpdateFly()
        {
            // remove gravity
            this.rigidbody2d.gravityScale = 0;

            // enable physics influence
            this.rigidbody2d.isKinematic = false;

            // physics touch us, but we don't (we don't detect if they are touching us)
            colliderInfo.heavy = true;

            // new velocity (only for y)
            Vector2 newVelocity = new Vector2(0, rigidbody2d.velocity.y);

            // walk in direction
            bool touchingUp = touchDetector.isTouchingUp;
            bool touchingDown = touchDetector.isTouchingDown;
            if (touchingUp)
            {
                // check if the gameobject we're touching can be destroyed like a block can
                ColliderInfo touchingUpCollider = touchDetector.touchingUp.GetComponent<ColliderInfo>();
                if (touchingUpCollider != null)
                {
                    touchingUp = touchingUpCollider.heavy;
                }
            }

            if ((movementDirection && touchingDown) || (!movementDirection && touchingUp))
            {
                movementDirection = !movementDirection;
            }

            // move, flip if we hit a wall
            bool reverseSprite = false;
            if (!movementDirection && !touchingUp)
            {
                newVelocity.y = movementSpeed;
                reverseSprite = false;
            }
            if (movementDirection && !touchingDown)
            {
                newVelocity.y = -movementSpeed;
                reverseSprite = true;
            }
            // Turns when pressed against the surface ahead and speed toward it is nearly zero,
            // using the raw touch without the heavy check.
            if ((!movementDirection && touchDetector.isTouchingUp && rigidbody2d.velocity.y < 0.05f) ||
                (movementDirection && touchDetector.isTouchingDown && rigidbody2d.velocity.y > -0.05f))
            {
                movementDirection = !movementDirection;
                reverseSprite = !reverseSprite;
            }

            // touch detector facing
            touchDetector.SetFacing(reverseSprite);

            // reverse sprite
            body.transform.localScale = new Vector3((reverseSprite ? -1 : 1) * Mathf.Abs(body.transform.localScale.x), body.transform.localScale.y, body.transform.localScale.z);

            rigidbody2d.velocity = newVelocity;
        }

        public virtual void UpdateSpikes()
        {
            // apply gravity
            this.rigidbody2d.gravityScale = 1;

            // disable physics influence
            this.rigidbody2d.isKinematic = true;

            // physics ignores us
            colliderInfo.heavy = true;

            ColliderInfo right = touchDetector.GetRight<ColliderInfo>();
            ColliderInfo up = touchDetector.GetUp<ColliderInfo>();
            ColliderInfo left = touchDetector.GetLeft<ColliderInfo>();
            ColliderInfo down = touchDetector.GetDown<ColliderInfo>();

            // if we're touching somethign hurtable
            // assign damage to that collider
            if(right != null)
            {
                // Damage is assigned again every frame while touching; receivers' invincibility
                // limits how often it lands.
                right.AssignDamage(new Damage(damageSourceType, DamageType.Contact, 1));
            }

            if (up != null)
            {
                up.AssignDamage(new Damage(damageSourceType, DamageType.Contact, 1));
            }

            if (left != null)
            {
                left.AssignDamage(new Damage(damageSourceType, DamageType.Contact, 1));
            }

            if (down != null)
            {
                down.AssignDamage(new Damage(damageSourceType, DamageType.Contact, 1));
            }
        }

        public virtual void Update()
        {
            if (!enabled)
            {
                UpdateInactive();
            }
            else
            {
                EvaluateDamage();

                switch (this.power)
                {
                    case Power.None:
                        UpdateInactive();
                        break;

                    case Power.Block:
                        UpdateBlock();
                        break;

                    case Power.Walk:
                        UpdateWalk();
                        break;

                    case Power.Fly:
                        UpdateFly();
                        break;

                    case Power.Spikes:
                        UpdateSpikes();
                        break;

                    default:
                        Debug.LogWarning("Unimplemented power '" + (int)this.power + "'");
                        break;
                }
            }

            // Read by UpdateBlock next frame to play the bump sound only on landing.
            groundedLastFrame = touchDetector.isTouchingDown;

            // debug key: cycle through powers
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Wraps past the last value back to None via the enum name count.
                SetPower((Power)(((int)this.power + 1) % System.Enum.GetNames(typeof(Power)).Length));
            }
        }
    }
}

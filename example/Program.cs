/*
 * Acts as the host around the game scripts. Run fills the level list with two copies of
 * BuildLevel, marks level 0 for loading and runs three frames, because RunFrame builds a pending
 * level only at the end of a frame. Each input line is split into words and matched by Execute,
 * which sets Input state, runs frames through Engine.RunFrame and releases held axes again.
 * PrintStatus then reads the scene back by type and by the names in actorNames, so BuildLevel's
 * object names and these lookups must agree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Transfer.Example
{
    /// <summary>
    /// Does the host's part: builds the levels as their scenes would hold them, feeds input read
    /// from commands, runs frames and prints a status line after each command.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Index i here lines up with xs and powers in BuildLevel, so reordering changes each
        /// actor's place and power. Index 2, the box, gets the Bullet enemy mask, and index 3, the
        /// statue, alone starts at height 2, inside the field.
        /// </summary>
        public static readonly string[] actorNames = { "walker", "spikes", "box", "statue" };

        public static void Main()
        {
            // Reads commands from standard input until the input ends or the game quits.
            Run(Console.In);
        }

        public static void Run(TextReader input)
        {
            // Both entries build the same scene, so loading level 1 rebuilds it. RunFrame calls
            // levels[loadedLevel], so the list must be set before the first frame.
            Application.levels = new List<Action> { BuildLevel, BuildLevel };
            // These fields are static, so a quit left over from an earlier Run would otherwise
            // stop this one before it reads a line.
            Application.quitRequested = false;
            Application.LoadLevel(0);
            RunFrames(3);
            PrintStatus();

            string line;
            // Quit is checked before each read, so lines after the frame that quit are never read.
            while (!Application.quitRequested && (line = input.ReadLine()) != null)
            {
                // RemoveEmptyEntries keeps runs of spaces from making empty words. A blank line
                // gives no words and is reported as unknown.
                if (Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                {
                    PrintStatus();
                }
                else
                {
                    Console.WriteLine("unknown command: " + line);
                }
            }
        }

        private static void RunFrames(int count)
        {
            // Stops inside a long command once a frame requests quit; "right 100" ends at that
            // frame.
            for (int i = 0; i < count && !Application.quitRequested; i++)
            {
                Engine.RunFrame();
            }
        }

        private static bool Execute(string[] words)
        {
            // An empty line gives the command "", which no branch matches.
            string command = words.Length > 0 ? words[0] : "";
            int n;
            float x = 0, y = 0;
            KeyCode key;
            // Looked up only for four-word lines, so a non-null target also proves that words[2]
            // and words[3] exist for the goto branch.
            GameObject target = words.Length == 4 ? GameObject.Find(words[1]) : null;

            // Holds the axis for n frames; "left 10" runs ten frames at -1. An n of zero or below
            // runs no frame but still prints a status line.
            if ((command == "right" || command == "left" || command == "wait") && words.Length == 2 && int.TryParse(words[1], out n))
            {
                Input.SetAxis("Horizontal", command == "right" ? 1 : command == "left" ? -1 : 0);
                RunFrames(n);
                // Released afterwards so the axis does not stay held into the next command.
                Input.SetAxis("Horizontal", 0);
            }
            else if (command == "jump" && words.Length == 1)
            {
                // Jump is held for exactly one frame.
                Input.SetAxis("Jump", 1);
                RunFrames(1);
                Input.SetAxis("Jump", 0);
            }
            else if (command == "key" && words.Length == 2 && Enum.TryParse(words[1], out key))
            {
                // RunFrame clears presses at its end, so the key counts as down for this one frame
                // only.
                Input.PressKey(key);
                RunFrames(1);
            }
            else if (command == "mouse" && words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y))
            {
                // Unlike the axes, the mouse position is not reset and stays for later frames.
                Input.mousePosition = new Vector3(x, y);
                RunFrames(1);
            }
            else if (command == "click" && words.Length == 2 && (words[1] == "0" || words[1] == "1"))
            {
                // The check above limits the text to "0" or "1", so int.Parse cannot throw.
                Input.PressMouseButton(int.Parse(words[1]));
                RunFrames(1);
            }
            else if (command == "goto" && target != null && float.TryParse(words[2], out x) && float.TryParse(words[3], out y))
            {
                // Moves the object directly and sets z to 0; the frame then runs from that
                // position.
                target.transform.position = new Vector3(x, y);
                RunFrames(1);
            }
            else if (command == "finish" && words.Length == 1)
            {
                Object.FindObjectOfType<Protagonist>().FinishLevel();
                RunFrames(1);
            }
            else
            {
                // Makes Run print the unknown-command line instead of a status line.
                return false;
            }
            return true;
        }

        private static void PrintStatus()
        {
            Protagonist protagonist = Object.FindObjectOfType<Protagonist>();
            int hearts = 0;
            Image[] images = Object.FindObjectsOfType<Image>();
            foreach (Image image in images)
            {
                // A heart counts as full when its Image shows the exact fullHeart sprite. The
                // total after the slash counts every Image in the scene, so 2 full hearts out of 3
                // prints 2/3.
                hearts += image.sprite == protagonist.statsDisplay.fullHeart ? 1 : 0;
            }
            string target = "-";
            List<string> actors = new List<string>();
            foreach (string name in actorNames)
            {
                GameObject o = GameObject.Find(name);
                // Find gives null when no active object has the name, so a destroyed actor is
                // listed as gone.
                TransferActor actor = o ? o.GetComponent<TransferActor>() : null;
                if (actor == null)
                {
                    actors.Add(name + " gone");
                    continue;
                }
                Rigidbody2D body = actor.GetComponent<Rigidbody2D>();
                actors.Add(string.Format("{0} {1} hp {2} state {3} vel {4} gravity {5} {6}", name, actor.power, actor.health, actor.GetComponent<Animator>().currentState,
                    body.velocity, body.gravityScale, body.isKinematic ? "kinematic" : "dynamic"));
                // The crosshair marks an actor when it sits within 0.001 units of it. If several
                // actors match, the last in actorNames wins, and an inactive crosshair leaves the
                // target as -.
                if (protagonist.crosshair.activeInHierarchy && (protagonist.crosshair.transform.position - actor.transform.position).magnitude < 0.001f)
                {
                    target = name;
                }
            }
            // Casting to Vector2 drops z and prints two decimals through Vector2.ToString. The
            // state shows - until the animator's first tick plays its default state.
            Console.WriteLine("frame {0} level {1} | protagonist {2} vel {3} hearts {4}/{5} power {6} state {7} swap {8} target {9} | {10}",
                Time.frameCount, Application.loadedLevel, (Vector2)protagonist.transform.position, protagonist.GetComponent<Rigidbody2D>().velocity,
                hearts, images.Length, protagonist.power, protagonist.GetComponent<Animator>().currentState ?? "-",
                protagonist.radiusDisplay.activeInHierarchy ? "on" : "off", target, string.Join(" | ", actors));
        }

        /// <summary>
        /// A 16-pixel square at pixelsPerUnit 16 covers one unit.
        /// </summary>
        private static Sprite Blank(string name)
        {
            return new Sprite { name = name, rect = new Rect(0, 0, 16, 16) };
        }

        /// <summary>
        /// The controller asset's data: "break" leads from any state to "switch".
        /// </summary>
        private static Animator AddAnimator(GameObject o, StateMachineBehaviour behaviour, string defaultState)
        {
            Animator animator = o.AddComponent<Animator>();
            animator.behaviours.Add(behaviour);
            animator.defaultState = defaultState;
            // Tick plays "switch" whenever the "break" bool is true and the state is not already
            // "switch".
            animator.anyStateTransitions["break"] = "switch";
            return animator;
        }

        /// <summary>
        /// A box collider and a body child holding the touch detector, whose rays start just
        /// outside the box, and the "Render" child.
        /// </summary>
        private static GameObject AddBody(GameObject o, float halfWidth)
        {
            // Centred 0.5 up, the 0.9-high box spans 0.05 to 0.95 above the object's position. Its
            // width is twice halfWidth: 0.48 for the protagonist and 0.9 for actors.
            BoxCollider2D box = o.AddComponent<BoxCollider2D>();
            box.offset = new Vector2(0, 0.5f);
            box.size = new Vector2(halfWidth * 2, 0.9f);

            GameObject body = new GameObject("body");
            body.transform.parent = o.transform;
            GameObject render = new GameObject("Render");
            render.transform.parent = body.transform;
            render.AddComponent<SpriteRenderer>();

            TouchDetector touchDetector = body.AddComponent<TouchDetector>();
            // Side probes sit 0.01 past the box's edge, at x ±0.46 for a halfWidth of 0.45.
            touchDetector.rightPosition = new Vector3(halfWidth + 0.01f, 0.5f);
            touchDetector.leftPosition = new Vector3(-halfWidth - 0.01f, 0.5f);
            touchDetector.rightSize = touchDetector.leftSize = new Vector2(0.06f, 0.4f);
            // The top and bottom probes sit 0.02 beyond the box's 0.95 top and 0.05 bottom.
            touchDetector.upPosition = new Vector3(0, 0.97f);
            touchDetector.downPosition = new Vector3(0, 0.03f);
            // The second size component is 0.41 for a halfWidth of 0.45 and 0.2 for 0.24.
            touchDetector.upSize = touchDetector.downSize = new Vector2(0.06f, halfWidth - 0.04f);
            touchDetector.rightSamples = touchDetector.leftSamples = touchDetector.upSamples = touchDetector.downSamples = 3;
            return body;
        }

        private static PowerDisplay AddPowerDisplay(GameObject o, Sprite[] powerSprites)
        {
            GameObject display = new GameObject("power");
            display.transform.parent = o.transform;
            // Placing it 1.2 up puts the icon above the body's 0.95 top.
            display.transform.localPosition = new Vector3(0, 1.2f);
            display.AddComponent<SpriteRenderer>();
            PowerDisplay powerDisplay = display.AddComponent<PowerDisplay>();
            // Every display shares this one array, indexed by the power's integer value.
            powerDisplay.powerSprites = powerSprites;
            return powerDisplay;
        }

        private static void SetTile(TileMap tileMap, int x, int y, Sprite sprite)
        {
            tileMap.SetCollision(x, y, true);
            tileMap.SetSprite(x, y, sprite, 0, null);
        }

        private static void BuildLevel()
        {
            GameObject camera = new GameObject("camera");
            // An x of 10 centres the view on the 20-tile floor, and a z of -10 keeps the camera in
            // front of the scene at z 0.
            camera.transform.position = new Vector3(10, 5, -10);
            camera.AddComponent<Camera>();
            PixelPerfectCamera pixelPerfectCamera = camera.AddComponent<PixelPerfectCamera>();
            // Matches the 16-pixel Blank sprites, so one sprite fills one unit.
            pixelPerfectCamera.pixelsPerUnit = 16;
            pixelPerfectCamera.scale = 2;

            GameObject audio = new GameObject("audio");
            AudioPlayer audioPlayer = audio.AddComponent<AudioPlayer>();
            audioPlayer.audioSource = audio.AddComponent<AudioSource>();
            // Holds one clip per Clip name in declaration order, so AudioPlayer's clips[(int)clip]
            // finds the right one. Each clip lasts 0.5 seconds, which is 25 frames at the fixed
            // 0.02 step.
            audioPlayer.clips = Array.ConvertAll(Enum.GetNames(typeof(AudioPlayer.Clip)), name => new AudioClip { name = name, length = 0.5f });

            StatsDisplay statsDisplay = new GameObject("stats").AddComponent<StatsDisplay>();
            statsDisplay.fullHeart = Blank("full heart");
            statsDisplay.emptyHeart = Blank("empty heart");

            // floor and walls, as the level editor would set them
            TileMap tileMap = new GameObject("map").AddComponent<TileMap>();
            tileMap.Init();
            Sprite tile = Blank("tile");
            // Lays the floor row at y 0 from x 0 to 19, then walls two tiles high at x 0 and x 19.
            for (int x = 0; x < 20; x++)
            {
                SetTile(tileMap, x, 0, tile);
            }
            for (int y = 1; y < 3; y++)
            {
                SetTile(tileMap, 0, y, tile);
                SetTile(tileMap, 19, y, tile);
            }
            // Built from the Power names in declaration order, so PowerDisplay's
            // powerSprites[(int)power] fits only while the Power values run 0, 1, 2 and so on.
            Sprite[] powerSprites = Array.ConvertAll(Enum.GetNames(typeof(Power)), Blank);

            GameObject hero = new GameObject("protagonist");
            hero.transform.position = new Vector3(3, 1);
            hero.AddComponent<Rigidbody2D>();
            Protagonist protagonist = hero.AddComponent<Protagonist>();
            protagonist.body = AddBody(hero, 0.24f);
            // The detector lives on the body child that AddBody made, not on the hero itself.
            protagonist.touchDetector = protagonist.body.GetComponent<TouchDetector>();
            protagonist.colliderInfo = hero.AddComponent<ColliderInfo>();
            protagonist.colliderInfo.heavy = true;
            hero.AddComponent<AudioSource>();
            Animator animator = AddAnimator(hero, new ProtagonistAnimator(), "protagonist_idle");
            // At the fixed 0.02 step the hurt state lasts 25 frames, then sends BecomeInvincible
            // to the hero's scripts and plays "switch".
            animator.states["protagonist_hurt"] = new AnimatorState { length = 0.5f, endMessage = "BecomeInvincible", next = "switch" };
            // Death and finish have no next state: after 50 frames each sends Die or AdvanceLevel
            // once and then stays put.
            animator.states["protagonist_death"] = new AnimatorState { length = 1, endMessage = "Die" };
            animator.states["protagonist_finish"] = new AnimatorState { length = 1, endMessage = "AdvanceLevel" };
            protagonist.powerDisplay = AddPowerDisplay(hero, powerSprites);
            protagonist.crosshair = new GameObject("crosshair");
            // Both start inactive; PrintStatus reads their active state for the target and swap
            // fields.
            protagonist.crosshair.SetActive(false);
            protagonist.radiusDisplay = new GameObject("radius");
            protagonist.radiusDisplay.SetActive(false);
            protagonist.statsDisplay = statsDisplay;
            protagonist.jumpVelocity = 8;
            protagonist.movementSpeed = 5;
            // The chained assignment starts health at its maximum of 3.
            protagonist.maxHealth = protagonist.health = 3;
            protagonist.power = Power.Block;
            protagonist.transferRadius = 6;
            protagonist.mouseTransferRadius = 1;

            // These run parallel to actorNames: walker at x 8 with Walk, spikes at 12 with Spikes,
            // box at 10 with Block, statue at 16 with None.
            float[] xs = { 8, 12, 10, 16 };
            Power[] powers = { Power.Walk, Power.Spikes, Power.Block, Power.None };
            for (int i = 0; i < actorNames.Length; i++)
            {
                GameObject o = new GameObject(actorNames[i]);
                // Only the statue, index 3, starts at height 2, inside the field's band from 1.5
                // to 4.
                o.transform.position = new Vector3(xs[i], i < 3 ? 1 : 2);
                o.AddComponent<Rigidbody2D>();
                TransferActor actor = o.AddComponent<TransferActor>();
                actor.body = AddBody(o, 0.45f);
                actor.touchDetector = actor.body.GetComponent<TouchDetector>();
                actor.colliderInfo = o.AddComponent<ColliderInfo>();
                // Each actor starts in "actor_none"; its death state lasts 25 frames, then sends
                // Die.
                AddAnimator(o, new TransferActorAnimator(), "actor_none").states["actor_death"] = new AnimatorState { length = 0.5f, endMessage = "Die" };
                actor.powerDisplay = AddPowerDisplay(o, powerSprites);
                actor.power = powers[i];
                actor.movementSpeed = 2;
                actor.maxHealth = actor.health = 3;
                actor.damageSourceType = DamageSource.Enemy;
                // the box takes no contact damage from enemies
                actor.enemyDamageMask = i == 2 ? DamageType.Bullet : DamageType.Contact;
                // Allies and the environment hurt every actor by contact only.
                actor.allyDamageMask = actor.environmentDamageMask = DamageType.Contact;
            }

            // the statue stands inside the static field
            GameObject field = new GameObject("field");
            PolygonCollider2D polygon = field.AddComponent<PolygonCollider2D>();
            polygon.isTrigger = true;
            // A rectangle from (15, 1.5) to (17, 4) that encloses the statue at (16, 2).
            polygon.points = new Vector2[] { new Vector2(15, 1.5f), new Vector2(15, 4), new Vector2(17, 4), new Vector2(17, 1.5f) };
            field.AddComponent<MeshFilter>();
            field.AddComponent<StaticField>().BuildMesh();
        }
    }
}

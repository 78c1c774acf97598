/*
 * Exercises level-building and helper components one at a time on hand-made game objects, with a
 * few tests loading the example level through Play first. The tile-map tests read each generated
 * EdgeCollider2D as a sorted string of points, and the static-field tests check the mesh built
 * from a polygon path. The camera, rotation and touch tests drive single frames with
 * Engine.RunFrame and inspect transforms and flags afterwards.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Transfer.Tests
{
    public class LevelPartsTests : Scene
    {
        /// <summary>
        /// The object is named "map", which the L-shape test uses to find and destroy it before
        /// building a second map.
        /// </summary>
        private static TileMap NewTileMap(params (int x, int y)[] tiles)
        {
            TileMap map = new GameObject("map").AddComponent<TileMap>();
            map.Init();
            foreach ((int x, int y) in tiles)
            {
                map.SetCollision(x, y, true);
            }
            return map;
        }

        /// <summary>
        /// Each edge collider's points become one "x,y x,y ..." string, and sorting makes the
        /// result independent of the order in which the colliders were created.
        /// </summary>
        private static string[] Loops()
        {
            return Object.FindObjectsOfType<EdgeCollider2D>().Select(e => string.Join(" ", e.points.Select(p => p.x + "," + p.y))).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void TileMapTracesLoopsAndKeepsItsGridThroughSerialization()
        {
            // Serializing a map that never ran Init leaves no LinesCollider object behind.
            new GameObject("new map").AddComponent<TileMap>().OnBeforeSerialize();
            Assert.Null(GameObject.Find("LinesCollider"));

            TileMap map = NewTileMap((0, 0), (1, 0));
            // Two adjacent tiles give one closed loop around the 2 by 1 rectangle: seven points
            // whose first and last are both 1,1, keeping the 1,0 and 1,1 corners where the tiles
            // meet.
            Assert.Equal(new[] { "1,1 0,1 0,0 1,0 2,0 2,1 1,1" }, Loops());

            map.OnBeforeSerialize();
            map.OnAfterDeserialize();
            // After the serialization round trip the grid still knows tile 1,0, so clearing it
            // removes its child named 1_0 and shrinks the loop to the unit square of tile 0,0.
            map.SetCollision(1, 0, false);
            Assert.Null(map.transform.FindChild("1_0"));
            Assert.Equal(new[] { "1,0 1,1 0,1 0,0 1,0" }, Loops());

            map.ClearCollision();
            Assert.Empty(Loops());
        }

        [Fact]
        public void TileMapTracesAnLShapeAndBothSidesOfAHole()
        {
            NewTileMap((0, 0), (1, 0), (0, 1));
            Assert.Equal(new[] { "0,1 0,0 1,0 2,0 2,1 1,1 1,2 0,2 0,1" }, Loops());

            Object.DestroyImmediate(GameObject.Find("map"));
            // Eight tiles ring the empty cell 1,1, so the map traces an outer loop and a separate
            // loop around the hole.
            NewTileMap((0, 0), (1, 0), (2, 0), (0, 1), (2, 1), (0, 2), (1, 2), (2, 2));
            Assert.Equal(2, Loops().Length);
        }

        /// <summary>
        /// The path and the MeshFilter are added before StaticField, and BuildMesh is called
        /// directly.
        /// </summary>
        private static StaticField NewStaticField(params Vector2[] path)
        {
            GameObject field = new GameObject("field");
            field.AddComponent<PolygonCollider2D>().points = path;
            field.AddComponent<MeshFilter>();
            StaticField staticField = field.AddComponent<StaticField>();
            staticField.BuildMesh();
            return staticField;
        }

        [Fact]
        public void StaticFieldTriangulatesItsPath()
        {
            Mesh mesh = NewStaticField(new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0)).GetComponent<MeshFilter>().mesh;
            // A square path gives two triangles with six unshared vertices, indexed 0 to 5 in
            // order.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
            Assert.Equal(6, mesh.vertices.Length);
        }

        [Fact]
        public void StaticFieldWarnsOnAPathOfTheOtherWinding()
        {
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            // The same unit square as above, listed counter-clockwise with y up, where the
            // previous one ran clockwise.
            NewStaticField(new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1));
            Console.SetError(error);
            Assert.Contains("Mesh building failed", log.ToString());
        }

        public class RenderProbe : MonoBehaviour
        {
            public Vector3 seen;

            public void OnPreRender()
            {
                seen = transform.position;
            }
        }

        [Fact]
        public void PixelPerfectCameraSnapsTheViewForTheRenderOnly()
        {
            GameObject o = new GameObject("camera");
            o.transform.position = new Vector3(10.01f, 5.02f, -10);
            Camera camera = o.AddComponent<Camera>();
            PixelPerfectCamera pixelPerfectCamera = o.AddComponent<PixelPerfectCamera>();
            pixelPerfectCamera.pixelsPerUnit = 16;
            pixelPerfectCamera.scale = 2;
            RenderProbe probe = o.AddComponent<RenderProbe>();

            Engine.RunFrame();

            Assert.Equal(11.25f, camera.orthographicSize);
            // The render saw the position snapped to 10, 5, while the transform afterwards still
            // holds 10.01, 5.02.
            Assert.Equal(10, probe.seen.x, 3);
            Assert.Equal(5, probe.seen.y, 3);
            Assert.Equal(10.01f, o.transform.position.x);
            Assert.Equal(5.02f, o.transform.position.y);
        }

        [Fact]
        public void RotateVelocityTurnsTheBodyAlongTheVelocity()
        {
            GameObject o = new GameObject("arrow");
            o.AddComponent<Rigidbody2D>().velocity = new Vector2(0, 3);
            GameObject body = new GameObject("body");
            body.transform.parent = o.transform;
            body.transform.localScale = new Vector3(2, 2, 2);
            o.AddComponent<RotateVelocity>().body = body;

            Engine.RunFrame();

            // The body's local x axis, turned into world space, should point along the upward
            // velocity (0, 3); the test also expects the scale of 2 to be set back to 1.
            Vector3 along = body.transform.rotation * new Vector3(1, 0, 0);
            Assert.Equal(0, along.x, 3);
            Assert.Equal(1, along.y, 3);
            Assert.Equal(1, body.transform.localScale.x);
        }

        [Fact]
        public void TouchDetectorKeepsRightAndLeftInTheWorldWhenItsBodyIsMirrored()
        {
            GameObject wall = new GameObject("wall");
            wall.transform.position = new Vector3(1, 0);
            wall.AddComponent<BoxCollider2D>();
            GameObject body = new GameObject("body");
            TouchDetector touchDetector = body.AddComponent<TouchDetector>();
            touchDetector.rightPosition = new Vector3(0.3f, 0);
            touchDetector.leftPosition = new Vector3(-0.3f, 0);
            touchDetector.rightSize = touchDetector.leftSize = new Vector2(0.3f, 0.1f);
            touchDetector.rightSamples = touchDetector.leftSamples = 1;

            Engine.RunFrame();
            Assert.True(touchDetector.isTouchingRight);
            Assert.False(touchDetector.isTouchingLeft);

            // With the body's x scale at -1 the wall reports as left; SetFacing(true) then reports
            // it as right again, and GetRight returns its collider.
            body.transform.localScale = new Vector3(-1, 1, 1);
            Engine.RunFrame();
            Assert.True(touchDetector.isTouchingLeft);

            touchDetector.SetFacing(true);
            Assert.True(touchDetector.isTouchingRight);
            Assert.Equal(wall, touchDetector.GetRight<BoxCollider2D>().gameObject);
        }

        [Fact]
        public void TransferManagerChoosesTheNearestTransferableOutsideStaticFields()
        {
            Play();
            TransferActor walker = Find<TransferActor>("walker");

            // At (8.2, 1) the walker is nearest; once it is disabled, the box becomes the nearest
            // candidate.
            Assert.Equal(walker, TransferManager.GetNearestTransferrable(new Vector2(8.2f, 1)));
            Assert.Equal("spikes", TransferManager.GetNearestTransferrable(new Vector2(16, 2)).name);

            walker.disable();
            Assert.Equal("box", TransferManager.GetNearestTransferrable(new Vector2(8.2f, 1)).name);
        }

        [Fact]
        public void StateMachineControllerBreaksToSwitchAndPlaysThePick()
        {
            Play();
            Animator animator = Find<Animator>("walker");
            StateMachineController controller = animator.GetBehaviour<StateMachineController>();

            // A requested transition is not applied at once: the state changes only on the next
            // frame.
            controller.Transition("actor_fly");
            Assert.Equal("actor_walk", animator.currentState);
            Engine.RunFrame();
            Assert.Equal("actor_fly", animator.currentState);

            controller.Transition();
            Engine.RunFrame();
            Assert.Equal("actor_walk", animator.currentState);

            // the same pending pick doesn't raise "break" again
            animator.Play("actor_none");
            controller.Reevaluate();
            animator.SetBool("break", false);
            controller.Reevaluate();
            Engine.RunFrame();
            Assert.Equal("actor_none", animator.currentState);
        }
    }
}

/*
 * Builds kaleidoscopes from the KaleidoscopeDebug scene and checks the piece count, that pieces
 * track their source objects, and that the JSON round trip is faithful. The Kaleidoscope component
 * clones each child of ObjectSource into KaleidoscopePiece objects across rotations and
 * reflections. KaleidoscopeJSON converts in both directions: CreateJSON serializes a live
 * kaleidoscope, and CreateKaleidoscope builds one from text. Whenever a test replaces a
 * kaleidoscope, it destroys the old one and waits a frame first, so piece counts only include the
 * new build.
 */
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class KaleidoscopeTests
{
    /// <summary>
    /// Counts every KaleidoscopePiece in the scene, so leftovers from an earlier build would
    /// inflate the result.
    /// </summary>
    static int Pieces() { return UnityEngine.Object.FindObjectsOfType<KaleidoscopePiece>().Length; }

    [Fact]
    public void TheDebugSceneBuildsFromDebugKaleidoWithPiecesFollowingTheirOscillatingSource()
    {
        using (Harness app = new Harness().Start("KaleidoscopeDebug"))
        {
            Assert.DoesNotContain("TitleText", app.Run("wait 0.6", "show"));
            Kaleidoscope kaleidoscope = UnityEngine.Object.FindObjectOfType<Kaleidoscope>();
            // An interval of 1 makes piece positions follow their source each second, so the
            // half-second wait below can be compared against the source's motion.
            kaleidoscope.CalculationInterval = 1;
            Assert.Equal(24, kaleidoscope.TotalObjectCount);
            Assert.Equal(24, Pieces());

            Transform source = kaleidoscope.ObjectSource.GetChild(0);
            KaleidoscopePiece piece = Array.Find(UnityEngine.Object.FindObjectsOfType<KaleidoscopePiece>(), p => p.RotationIndex == 2 && p.RadialIndex == 0 && !p.Reflected);
            Vector3 before = source.localPosition;
            app.Run("wait 0.5");

            Assert.NotEqual(before, source.localPosition);
            Assert.InRange(source.localPosition.x, 1f, 2f);
            Assert.Equal(1f, piece.ScaleFactor);
            // The piece for rotation 2, radial 0, unreflected, should sit at the source position
            // turned by that rotation, within 0.05 units.
            Assert.True((kaleidoscope.CenterRotations[2] * source.localPosition - piece.transform.localPosition).magnitude < 0.05f);

            kaleidoscope.ClearPieces();
            kaleidoscope.BuildObjects();
            var errors = new StringWriter();
            TextWriter console = Console.Error;
            // Console.Error is redirected while the prefab is instantiated next to the rebuilt
            // kaleidoscope. This lets the last assertion require that no errors were written.
            Console.SetError(errors);
            UnityEngine.Object.Instantiate(Resources.Load("Kaleidoscope") as GameObject);
            app.Run("wait 0.1");
            Console.SetError(console);

            Assert.Equal(24, Pieces());
            Assert.All(UnityEngine.Object.FindObjectsOfType<KaleidoscopePiece>(), p => Assert.True(p.GetComponent<Renderer>().enabled));
            Assert.Empty(errors.ToString());
        }
    }

    [Fact]
    public void F5PrintsTheJsonWhichRebuildsTheSameKaleidoscope()
    {
        using (Harness app = new Harness().Start("KaleidoscopeDebug"))
        {
            app.Run("wait 0.1");
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // F5 prints the JSON to standard output, so Console.Out is captured for one key press
            // and then restored.
            Console.SetOut(output);
            app.Run("key F5", "wait 0.02");
            Console.SetOut(console);
            string json = output.ToString();
            JSONNode printed = JSON.Parse(json);

            KaleidoscopeJSON maker = UnityEngine.Object.FindObjectOfType<KaleidoscopeJSON>();
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Kaleidoscope>().gameObject);
            // Unity destroys objects at the end of the frame, so this wait ensures
            // FindObjectOfType below returns the rebuilt kaleidoscope and not the old one.
            app.Run("wait 0.02");
            maker.CreateKaleidoscope(json);
            JSONNode rebuilt = JSON.Parse(maker.CreateJSON(UnityEngine.Object.FindObjectOfType<Kaleidoscope>()));

            Assert.Equal(6, printed["Rotations"].AsInt);
            Assert.Equal("Petal", (string)printed["Objects"][0]["MeshName"]);
            // Only selected sections are compared, as serialized text or floats, rather than the
            // whole document.
            Assert.Equal(printed["Material"].ToString(), rebuilt["Material"].ToString());
            Assert.Equal(printed["Objects"][0]["Oscillators"].ToString(), rebuilt["Objects"][0]["Oscillators"].ToString());
            Assert.Equal(printed["Objects"][0]["Transform"]["Position"].ToString(), rebuilt["Objects"][0]["Transform"]["Position"].ToString());
            Assert.Equal(printed["RadialScaleOffset"].AsFloat, rebuilt["RadialScaleOffset"].AsFloat);
            Assert.Equal(24, Pieces());
        }
    }

    [Theory]
    [InlineData(false, false, 12)]
    [InlineData(false, true, 24)]
    [InlineData(true, true, 48)]
    public void ReflectionsMultiplyThePieces(bool reflect, bool reflectAboutZ, int pieces)
    {
        using (Harness app = new Harness().Start("KaleidoscopeDebug"))
        {
            app.Run("wait 0.1");
            KaleidoscopeJSON maker = UnityEngine.Object.FindObjectOfType<KaleidoscopeJSON>();
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Kaleidoscope>().gameObject);
            // The replacements only take effect if DebugKaleido contains these exact spellings,
            // which are "Reflect": true and "ReflectAboutZ": false. Each flag that is on doubles
            // the 12 base pieces: 12, then 24, then 48.
            string json = maker.DebugKaleido.text.Replace("\"Reflect\": true", "\"Reflect\": " + (reflect ? "true" : "false"));
            json = json.Replace("\"ReflectAboutZ\": false", "\"ReflectAboutZ\": " + (reflectAboutZ ? "true" : "false"));
            app.Run("wait 0.02");

            maker.CreateKaleidoscope(json);

            Assert.Equal(pieces, UnityEngine.Object.FindObjectOfType<Kaleidoscope>().TotalObjectCount);
            Assert.Equal(pieces, Pieces());
        }
    }
}

/*
 * Converts a Kaleidoscope into an indented JSON string and builds a new Kaleidoscope from such a
 * string. The JSON holds the root and center transforms, the kaleidoscope and material parameters,
 * the randomisation values, and one entry per child of ObjectSource with its mesh name, local
 * transform and nine oscillator channels. CreateJSON and CreateKaleidoscope(string) use the same
 * key names and the same channel order, so text written by one can be read by the other, and a key
 * changed in one must change in the other. Pressing F5 logs the JSON of the first Kaleidoscope
 * that FindObjectOfType returns, and the parameterless CreateKaleidoscope rebuilds from the
 * DebugKaleido asset.
 */
using UnityEngine;
using SimpleJSON;

public class KaleidoscopeJSON : MonoBehaviour 
{
	[Header("(Press F5 to output JSON to console)")]
	public TextAsset DebugKaleido;

	/// <summary>
	/// Polled each frame, so F5 is only seen while this component is enabled on an active object.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F5))
		{
			Debug.Log(CreateJSON(FindObjectOfType<Kaleidoscope>()));
		}
	}

	/// <summary>
	/// Builds nested JSONObjects bottom up, with each vector or colour as its own object of named
	/// components, then attaches them to outobject. Position is read in world space while rotation
	/// and scale are local, and CreateKaleidoscope writes them back into the same spaces.
	/// </summary>
	public string CreateJSON(Kaleidoscope Source)
	{
		JSONObject outobject = new JSONObject();

		// ------  TRANSFORM ------
		var transformobject = new JSONObject();
		
		var transformposition = new JSONObject();
		transformposition.Add("x", Source.transform.position.x);
		transformposition.Add("y", Source.transform.position.y);
		transformposition.Add("z", Source.transform.position.z);

		var transformrotation = new JSONObject();
		transformrotation.Add("x", Source.transform.localEulerAngles.x);
		transformrotation.Add("y", Source.transform.localEulerAngles.y);
		transformrotation.Add("z", Source.transform.localEulerAngles.z);

		var localscale = new JSONObject();
		localscale.Add("x", Source.transform.localScale.x);
		localscale.Add("y", Source.transform.localScale.y);
		localscale.Add("z", Source.transform.localScale.z);

		transformobject.Add("Position", transformposition);
		transformobject.Add("Rotation", transformrotation);
		transformobject.Add("Scale", localscale);
		
		outobject.Add ("Transform", transformobject);
		
		// ------  CENTER TRANSFORM ------
		var centertransformobject = new JSONObject();
		
		var centertransformposition = new JSONObject();
		centertransformposition.Add("x", Source.Center.position.x);
		centertransformposition.Add("y", Source.Center.position.y);
		centertransformposition.Add("z", Source.Center.position.z);
		
		var centertransformrotation = new JSONObject();
		centertransformrotation.Add("x", Source.Center.localEulerAngles.x);
		centertransformrotation.Add("y", Source.Center.localEulerAngles.y);
		centertransformrotation.Add("z", Source.Center.localEulerAngles.z);
		
		var centerlocalscale = new JSONObject();
		centerlocalscale.Add("x", Source.Center.localScale.x);
		centerlocalscale.Add("y", Source.Center.localScale.y);
		centerlocalscale.Add("z", Source.Center.localScale.z);
		
		centertransformobject.Add("Position", centertransformposition);
		centertransformobject.Add("Rotation", centertransformrotation);
		centertransformobject.Add("Scale", centerlocalscale);
		
		outobject.Add ("CenterTransform", centertransformobject);

		// ------ KALEIDO PARAMETERS ------
		outobject.Add ("Reflect", Source.Reflect);
		outobject.Add ("ReflectAboutZ", Source.ReflectAboutZ);
		outobject.Add ("Rotations", Source.Rotations);
		outobject.Add ("Radials", Source.Radials);
		// Reflect and ReflectAboutZ are read back with AsBool, Rotations and Radials with AsInt,
		// and RadialScaleOffset with AsFloat, so these keys must keep the same value types.
		outobject.Add ("RadialScaleOffset", Source.RadialScaleOffset);

		// ------ MATERIAL PARAMETERS ------
		var materialparameters = new JSONObject();

		var colorA = new JSONObject();
		colorA.Add("r", Source.MaterialParams.ColorA.r);
		colorA.Add("g", Source.MaterialParams.ColorA.g);
		colorA.Add("b", Source.MaterialParams.ColorA.b);
		colorA.Add("a", Source.MaterialParams.ColorA.a);
		
		var colorB = new JSONObject();
		colorB.Add("r", Source.MaterialParams.ColorB.r);
		colorB.Add("g", Source.MaterialParams.ColorB.g);
		colorB.Add("b", Source.MaterialParams.ColorB.b);
		colorB.Add("a", Source.MaterialParams.ColorB.a);

		materialparameters.Add("ColorA", colorA);
		materialparameters.Add("ColorB", colorB);
		materialparameters.Add("ShiftSpeed", Source.MaterialParams.ShiftSpeed);
		materialparameters.Add("Variance", Source.MaterialParams.Variance);

		outobject.Add ("Material", materialparameters);

		// ------ RANDOMISATIONS ------
		outobject.Add("PositionRandomisation", Source.PositionRandomisation);
		outobject.Add("RotationRandomisation", Source.RotationRandomisation);
		outobject.Add("ScaleRandomisation", Source.ScaleRandomisation);

		// ------ CHILD OBJECTS ------
		JSONArray childarray = new JSONArray();
		
		// Children are written in sibling order, and the rebuild creates them in the same order
		// with the names "Kaleido Object 0", "Kaleido Object 1" and so on.
		for (int i = 0; i < Source.ObjectSource.childCount; i++)
		{
			Transform curchild = Source.ObjectSource.GetChild(i);

			JSONObject childobject = new JSONObject();

			// Each child must carry a MeshFilter and a FullOscillator, since both are read here
			// without a check.
			string meshname = curchild.GetComponent<MeshFilter>().mesh.name;

			// Cuts a trailing " Instance" so the name matches the mesh that CreateKaleidoscope
			// loads from Resources/Meshes; for example "Cube Instance" is 13 characters, minus 9
			// gives "Cube". The length test keeps Substring from running on names shorter than the
			// suffix.
			if (meshname.Length >= " Instance".Length && meshname.Substring(meshname.Length - " Instance".Length, " Instance".Length) == " Instance")
				meshname = meshname.Substring(0, meshname.Length - " Instance".Length);

			
			childobject.Add("MeshName", meshname);
			
			var transform = new JSONObject();
			
			var position = new JSONObject();
			position.Add("x", curchild.localPosition.x);
			position.Add("y", curchild.localPosition.y);
			position.Add("z", curchild.localPosition.z);
			
			var rotation = new JSONObject();
			rotation.Add("x", curchild.localEulerAngles.x);
			rotation.Add("y", curchild.localEulerAngles.y);
			rotation.Add("z", curchild.localEulerAngles.z);
			
			var localscale2 = new JSONObject();
			localscale2.Add("x", curchild.localScale.x);
			localscale2.Add("y", curchild.localScale.y);
			localscale2.Add("z", curchild.localScale.z);
			
			transform.Add("Position", position);
			transform.Add("Rotation", rotation);
			transform.Add("Scale", localscale2);
			
			childobject.Add ("Transform", transform);

			// ------ OSCILLATORS ------
			var oscillatorArray = new JSONObject();

			FullOscillator childfulloscillator = curchild.GetComponent<FullOscillator>();

			// Keys for the nine channels, paired by index with OscillatorList below; the rebuild
			// uses the same list, so reordering one list without the other sends values to the
			// wrong channel.
			string[] listNames = { "PositionX", "PositionY", "PositionZ", "RotationX", "RotationY", "RotationZ", "ScaleX", "ScaleY", "ScaleZ" };
			
			InnerOscillator[] OscillatorList = { 
				childfulloscillator.PositionX, childfulloscillator.PositionY, childfulloscillator.PositionZ,
				childfulloscillator.RotationX, childfulloscillator.RotationY, childfulloscillator.RotationZ,
				childfulloscillator.ScaleX, childfulloscillator.ScaleY, childfulloscillator.ScaleZ 
			};

			for (int j = 0; j < listNames.Length; j++)
			{
				var innerobject = new JSONObject();

				innerobject.Add("Enabled", OscillatorList[j].Enabled);
				// The enum is stored as its integer value and cast back to FunctionType on load,
				// so reordering the enum changes what saved files mean.
				innerobject.Add("Shape", (int)OscillatorList[j].Shape);
				innerobject.Add("Period", OscillatorList[j].Period);
				innerobject.Add("Min", OscillatorList[j].Range.Min);
				innerobject.Add("Max", OscillatorList[j].Range.Max);

				// The channels go into a keyed object rather than a JSON array, so they are looked
				// up by name on load.
				oscillatorArray.Add(listNames[j], innerobject);
			}

			childobject.Add ("Oscillators", oscillatorArray);

			childarray.Add(childobject);
		}
		
		outobject.Add ("Objects", childarray);
		
		// OUTPUT THE STRING
		return outobject.ToString(2);
	}

	public void CreateKaleidoscope()
	{
		CreateKaleidoscope (DebugKaleido.text);
	}
	
	/// <summary>
	/// Instantiates the "Kaleidoscope" prefab from Resources, overwrites its fields from the parsed
	/// JSON, replaces the prefab's children with the saved objects, and calls Initialise only after
	/// everything is set.
	/// </summary>
	public void CreateKaleidoscope(string JSONString)
	{
		Kaleidoscope res = Instantiate(Resources.Load("Kaleidoscope") as GameObject).GetComponent<Kaleidoscope>();

		JSONNode Root = JSON.Parse(JSONString);
		
		// TRANSFORM
		res.transform.position = new Vector3 (Root ["Transform"]["Position"]["x"].AsFloat, Root ["Transform"]["Position"]["y"].AsFloat, Root ["Transform"]["Position"]["z"].AsFloat);
		res.transform.localEulerAngles = new Vector3 (Root ["Transform"]["Rotation"]["x"].AsFloat, Root ["Transform"]["Rotation"]["y"].AsFloat, Root ["Transform"]["Rotation"]["z"].AsFloat);
		res.transform.localScale = new Vector3 (Root ["Transform"]["Scale"]["x"].AsFloat, Root ["Transform"]["Scale"]["y"].AsFloat, Root ["Transform"]["Scale"]["z"].AsFloat);
		
		// CENTER TRANSFORM
		res.Center.position = new Vector3 (Root ["CenterTransform"]["Position"]["x"].AsFloat, Root ["CenterTransform"]["Position"]["y"].AsFloat, Root ["CenterTransform"]["Position"]["z"].AsFloat);
		res.Center.localEulerAngles = new Vector3 (Root ["CenterTransform"]["Rotation"]["x"].AsFloat, Root ["CenterTransform"]["Rotation"]["y"].AsFloat, Root ["CenterTransform"]["Rotation"]["z"].AsFloat);
		res.Center.localScale = new Vector3 (Root ["CenterTransform"]["Scale"]["x"].AsFloat, Root ["CenterTransform"]["Scale"]["y"].AsFloat, Root ["CenterTransform"]["Scale"]["z"].AsFloat);
		
		// KALEIDO PARAMETERS
		res.Reflect = Root ["Reflect"].AsBool;
		res.ReflectAboutZ = Root ["ReflectAboutZ"].AsBool;
		res.Rotations = Root ["Rotations"].AsInt;
		res.Radials = Root ["Radials"].AsInt;
		res.RadialScaleOffset = Root ["RadialScaleOffset"].AsFloat;
		
		// MATERIAL PARAMETERS
		res.MaterialParams.ColorA = new Color (Root ["Material"]["ColorA"]["r"].AsFloat, Root ["Material"]["ColorA"]["g"].AsFloat, Root ["Material"]["ColorA"]["b"].AsFloat, Root ["Material"]["ColorA"]["a"].AsFloat);
		res.MaterialParams.ColorB = new Color (Root ["Material"]["ColorB"]["r"].AsFloat, Root ["Material"]["ColorB"]["g"].AsFloat, Root ["Material"]["ColorB"]["b"].AsFloat, Root ["Material"]["ColorB"]["a"].AsFloat);
		res.MaterialParams.ShiftSpeed = Root ["Material"]["ShiftSpeed"].AsFloat;
		res.MaterialParams.Variance = Root ["Material"]["Variance"].AsFloat;
		
		res.PositionRandomisation = Root ["PositionRandomisation"].AsFloat;
		res.RotationRandomisation = Root ["RotationRandomisation"].AsFloat;
		res.ScaleRandomisation = Root ["ScaleRandomisation"].AsFloat;
		
		// CHILD OBJECTS
		while (res.ObjectSource.childCount > 0)
		{
			// Destroy takes effect only at the end of the frame, so the child is detached first;
			// otherwise childCount would not fall and this loop would never end.
			Transform oldchild = res.ObjectSource.GetChild(0);
			oldchild.SetParent(null);
			Destroy( oldchild.gameObject );
		}

		for (int i = 0; i < Root["Objects"].AsArray.Count; i++)
		{
			GameObject newchild = new GameObject("Kaleido Object " + i);
			// The parent is assigned before the local values below, so they are measured in
			// ObjectSource's space, matching what CreateJSON read with localPosition.
			newchild.transform.parent = res.ObjectSource;
			
			newchild.transform.localPosition = new Vector3 (Root["Objects"][i]["Transform"]["Position"]["x"].AsFloat, Root["Objects"][i]["Transform"]["Position"]["y"].AsFloat, Root["Objects"][i]["Transform"]["Position"]["z"].AsFloat);
			newchild.transform.localEulerAngles = new Vector3 (Root["Objects"][i]["Transform"]["Rotation"]["x"].AsFloat, Root["Objects"][i]["Transform"]["Rotation"]["y"].AsFloat, Root["Objects"][i]["Transform"]["Rotation"]["z"].AsFloat);
			newchild.transform.localScale = new Vector3 (Root["Objects"][i]["Transform"]["Scale"]["x"].AsFloat, Root["Objects"][i]["Transform"]["Scale"]["y"].AsFloat, Root["Objects"][i]["Transform"]["Scale"]["z"].AsFloat);
			
			// Loads every mesh at the saved name under Resources/Meshes and uses the first one
			// found.
			Mesh[] meshes = Resources.LoadAll<Mesh>("Meshes/" + Root["Objects"][i]["MeshName"]);

			newchild.AddComponent<MeshFilter>().mesh = meshes[0];
			MeshRenderer newrenderer = newchild.AddComponent<MeshRenderer>();

			newrenderer.material = Resources.Load("Materials/Kaleidoscope") as Material;
			// Shadows and light and reflection probes are turned off on each rebuilt child.
			newrenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			newrenderer.receiveShadows = false;
			newrenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			newrenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

			FullOscillator childoscillator = newchild.AddComponent<FullOscillator>();
			// The oscillator gets a TransformAccessor on the same object as its Target, then its
			// nine channels are filled from the JSON by the same index pairing as in CreateJSON.
			childoscillator.Target = newchild.AddComponent<TransformAccessor>();

			string[] listNames = { "PositionX", "PositionY", "PositionZ", "RotationX", "RotationY", "RotationZ", "ScaleX", "ScaleY", "ScaleZ" };
			
			InnerOscillator[] OscillatorList = { 
				childoscillator.PositionX, childoscillator.PositionY, childoscillator.PositionZ,
				childoscillator.RotationX, childoscillator.RotationY, childoscillator.RotationZ,
				childoscillator.ScaleX, childoscillator.ScaleY, childoscillator.ScaleZ 
			};
			
			for (int j = 0; j < listNames.Length; j++)
			{
				OscillatorList[j].Enabled = Root["Objects"][i]["Oscillators"][listNames[j]]["Enabled"].AsBool;
				OscillatorList[j].Shape = (FunctionType)Root["Objects"][i]["Oscillators"][listNames[j]]["Shape"].AsInt;
				OscillatorList[j].Period = Root["Objects"][i]["Oscillators"][listNames[j]]["Period"].AsFloat;
				// Min and Max are stored as separate keys and combined back into one
				// OscillatorRange.
				OscillatorList[j].Range = new OscillatorRange(Root["Objects"][i]["Oscillators"][listNames[j]]["Min"].AsFloat, Root["Objects"][i]["Oscillators"][listNames[j]]["Max"].AsFloat);
			}
		}
		
		// INITIALISE EVERYTHING
		res.Initialise ();
	}
}

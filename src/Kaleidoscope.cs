using UnityEngine;

[System.Serializable]
public class KaleidoscopeMaterialParameters
{
    public Color ColorA;
    public Color ColorB;
    public float ShiftSpeed;
    public float Variance;
}



/*
 * Kaleidoscope: Generates a kaleidoscope.
 * - Takes all children of 'ObjectSource' as source
 * - Rotates each N_R degrees from 0-360 degrees around 'Center'
 * - Optionally reflects about normal vector
 * - Optionally reflects about horizontal axis
 * - For each path around the kaleidoscope (from rotation N_R and normal reflection),
 *   replicates the source model
 * - Creates M_R copies of source model, each scaled by 'RadialScaleOffset', interpolating 
 *   from inner to outer edge
 */
public class Kaleidoscope : MonoBehaviour
{
    [Header("Debug")]
    public int TotalObjectCount;
    public bool ScaleOnStart = false;

    [Header("References")]
    [Tooltip("The object around which pieces are replicated and transformed")]
    public Transform Center;
    [Tooltip("The parent object of all replicant objects")]
    public Transform ObjectSource;
    [Tooltip("The object all replicants will be made children of (for neatness)")]
    public Transform CopyParent;
    /// <summary>
    /// Children of ObjectSource, gathered by GetSources. Each one needs a Renderer.
    /// </summary>
    private Transform[] Sources;

    [Tooltip("The number of rotations around object center")]
    [Range(1, 50)]
    public int Rotations;
    [Tooltip("The number of reflections outwards from the object center")]
    [Range(1, 50)]
    public int Radials;

    [Space(10)]
    [Tooltip("The parameters of the colour-shifting kaleidoscope material")]
    public KaleidoscopeMaterialParameters MaterialParams;
    [HideInInspector]
    public Material PieceMaterial;

    [Space(10)]
    [Tooltip("The amount of randomness in piece position")]
    [Range(0,1)]
    public float PositionRandomisation;
    [Tooltip("The amount of randomness in piece rotation")]
    [Range(0, 1)]
    public float RotationRandomisation;
    [Tooltip("The amount of randomness in piece scale")]
    [Range(0, 1)]
    public float ScaleRandomisation;

    [HideInInspector]
    public Quaternion[] CenterRotations;

    /// <summary>
    /// Indexed as [source][rotation][radial][extension], with extension ordered plain, reflected,
    /// Z-reflected, then both; it holds 1, 2 or 4 entries.
    /// </summary>
    private KaleidoscopePiece[][][][] Pieces;

    [Header("Settings")]
    [Tooltip("Whether to reflect around kaleidoscope plane")]
    public bool Reflect = true;
    [Tooltip("Whether to reflect entire kaleidoscope about z = 0 plane")]
    public bool ReflectAboutZ = true;
    [Tooltip("The scale to be applied recursively at each radial reflection")]
    [Range(0,3)]
    public float RadialScaleOffset = 1.5f;

    [Space(10)]
    [Tooltip("The number of frames between each kaleidoscope object transform calculation (for performance)")]
    [Range(1, 50)]
    public int CalculationInterval = 10;


   


    // Start is called before the first frame update
    void Start()
    {
        if(ScaleOnStart)
        {
            Initialise();
            ScaleAllToFull();
        }
    }

    /// <summary>
    /// Initialises all data, and creates child pieces.
    /// </summary>
    public void Initialise()
    {
        GetSources();
        CreateMaterial();
        BuildCenterRotations();
        BuildObjects();
    }

    /// <summary>
    /// Calculates the rotations around 'Center' based on 'Rotations' total.
    /// </summary>
    private void BuildCenterRotations()
    {
        CenterRotations = new Quaternion[Rotations];
        Quaternion rotation_step = Quaternion.identity;
        for (int i = 0; i < CenterRotations.Length; i++)
        {
            rotation_step = Center.rotation * rotation_step;
            CenterRotations[i] = rotation_step;
        }
    }

    public void ScaleAllToFull()
    {
        ScaleAll(1, 0.5f);
    }
    /// <summary>
    /// Public function to trigger all children to scale over a number of seconds.
    /// </summary>
    /// <param name="TargetScale">The target scale</param>
    /// <param name="LerpTime">The time it should take all pieces to reach this scale</param>
    public void ScaleAll(float TargetScale, float LerpTime)
    {
        for (int i = 0; i < Pieces.Length; i++)
        {
            for (int j = 0; j < Pieces[i].Length; j++)
            {
                for (int k = 0; k < Pieces[i][j].Length; k++)
                {
                    for (int l = 0; l < Pieces[i][j][k].Length; l++)
                    {
                        Pieces[i][j][k][l].LerpScale(TargetScale, LerpTime);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Kaleidoscope-wide update function: Recalculates the center rotations and updates the piece material.
    /// </summary>
    private void Update()
    {
        BuildCenterRotations();
        // The material exists only once Initialise has run.
        if (PieceMaterial != null)
            UpdateMaterial();
       
    }

    public void GetSources()
    {
        Sources = new Transform[ObjectSource.childCount];
        for (int i = 0; i < Sources.Length; i++)
        {
            Sources[i] = ObjectSource.GetChild(i);
        }
    }

    public void ClearPieces()
    {
        for (int i = 0; i < Pieces.Length; i++)
        {
            for (int j = 0; j < Pieces[i].Length; j++)
            {
                for (int k = 0; k < Pieces[i][j].Length; k++)
                {
                    for (int l = 0; l < Pieces[i][j][k].Length; l++)
                    {
                        Destroy(Pieces[i][j][k][l].gameObject);
                    }
                }
            }
        }
        // Pieces must be rebuilt with BuildObjects before ScaleAll or ClearPieces is used again.
        Pieces = null;
    }

    public void BuildObjects()
    {
        /* This loop is nested enough that I feel comfortable putting this here - here's the churn:
         * Pieces stores all the piece objects
         * For each source model:
         *  - Pieces stores 'Rotations' separate rotations of the source model,
         *    each being copies going around at 'Rotations' angles along the circle
         *  - for each of these copies, a further copy is made and reflected across the kaleidoscope
         *    plane, if 'Reflect' is set, giving a total of 'Rotations' * (1 or 2) positions for each input
         *  - for each rotational position, 'Radials' more copies are made, scaled with each step to a 'RadialScaleOffset'
         *    interpolation from the inner edge to the outer edge, giving 'Rotations' * (1 or 2) * 'Radials' kaleidoscope
         *    pieces.
         */
        Pieces = new KaleidoscopePiece[Sources.Length][][][];
        for (int m = 0; m < Sources.Length; m++)
        {
            Pieces[m] = new KaleidoscopePiece[Rotations][][];
            for (int i = 0; i < Rotations; i++)
            {
                Pieces[m][i] = new KaleidoscopePiece[Radials][];
                for (int j = 0; j < Radials; j++)
                {
                    // Recomputed for every slot, though it depends only on the two flags.
                    int Extensions = 1;
                    if (Reflect)
                    {
                        Extensions *= 2;
                    }
                    if (ReflectAboutZ)
                    {
                        Extensions *= 2;
                    }
                    Pieces[m][i][j] = new KaleidoscopePiece[Extensions];
                    Pieces[m][i][j][0] = CreatePiece(Sources[m], i, j, false, false);
                    if (Reflect)
                    {
                        Pieces[m][i][j][1] = CreatePiece(Sources[m], i, j, true, false);
                        if(ReflectAboutZ)
                        {
                            Pieces[m][i][j][2] = CreatePiece(Sources[m], i, j, false, true);
                            Pieces[m][i][j][3] = CreatePiece(Sources[m], i, j, true, true);
                        }
                    }
                    else if(ReflectAboutZ)
                    {
                        Pieces[m][i][j][1] = CreatePiece(Sources[m], i, j, false, true);
                    }
                }
            }
        }


        // Source meshes are hidden because only the copies are shown.
        for (int i = 0; i < Sources.Length; i++)
        {
            Sources[i].GetComponent<Renderer>().enabled = false;
        }


        // For example, 3 sources, 8 rotations, 4 radials and both reflections give 3·8·4·2·2 = 384
        // pieces.
        TotalObjectCount = Sources.Length * Rotations * Radials * (Reflect ? 2 : 1) * (ReflectAboutZ ? 2 : 1);
    }

    private KaleidoscopePiece CreatePiece(Transform Source, int RotationIndex, int RadialIndex, bool Reflected, bool ReflectedAboutZ)
    {
        GameObject New_Copy = Instantiate(Source.gameObject);
        // A source hidden by an earlier build is copied hidden, so the copy is shown again.
        New_Copy.GetComponent<Renderer>().enabled = true;
        New_Copy.name = Source.name + "_" + RotationIndex + "_" + RadialIndex;
        New_Copy.transform.parent = CopyParent;
        // Removed so copies do not run their own motion; pieces follow the source instead. Destroy
        // is deferred to the end of the frame.
        if (New_Copy.GetComponent<FullOscillator>() != null)
        {
            Destroy(New_Copy.GetComponent<FullOscillator>());
        }
        if (New_Copy.GetComponent<TransformAccessor>() != null)
        {
            Destroy(New_Copy.GetComponent<TransformAccessor>());
        }
        KaleidoscopePiece KPC = New_Copy.AddComponent<KaleidoscopePiece>();
        KPC.GetComponent<Renderer>().sharedMaterial = PieceMaterial;
        KPC.Kaleido = this;
        KPC.Source = Source;
        KPC.RotationIndex = RotationIndex;
        KPC.RadialIndex = RadialIndex;

        KPC.RandomPositionOffset = Random.insideUnitSphere;
        KPC.RandomRotationOffset = Quaternion.LookRotation(Random.insideUnitSphere);
        KPC.RandomScaleOffset = Random.insideUnitSphere;

        KPC.Reflected = Reflected;
        KPC.ReflectedZ = ReflectedAboutZ;
        // Places the piece at once, then sets ScaleFactor to zero so it stays invisible until
        // ScaleAll grows it.
        KPC.SetImmediately();
        KPC.ScaleFactor = 0;
        return KPC;
    }

    private void CreateMaterial()
    {
        // Uses a copy of the first source's material, so every piece shares one material and edits
        // do not touch the source asset. Throws if there are no sources.
        PieceMaterial = Instantiate(Sources[0].GetComponent<Renderer>().material);
        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        PieceMaterial.SetColor("_ColorA", MaterialParams.ColorA);
        PieceMaterial.SetColor("_ColorB", MaterialParams.ColorB);
        PieceMaterial.SetFloat("_ShiftSpeed", MaterialParams.ShiftSpeed);
        PieceMaterial.SetFloat("_Variance", MaterialParams.Variance);
    }

    /// <summary>
    /// The copied material is not owned by any asset, so it must be destroyed explicitly.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(PieceMaterial);
    }
}

using UnityEngine;

/// <summary>
/// Beam growing along local z from this object at Speed units per second. The impact point and hit
/// sphere follow its tip.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class OneShotBeam : MonoBehaviour
{
    #region Public Members

    /// <summary>
    /// Speed (along z-axis) at which beam will grow
    /// </summary>
    public float Speed;

    /// <summary>
    /// Sphere collider attached to this object for damage processing
    /// </summary>
    public SphereCollider HitCheck;

    /// <summary>
    /// Contains all the sprites used in animating the line
    /// </summary>
    public Texture[] BeamFrames;

    /// <summary>
    /// Number of seconds to wait before updating animation frame to the next sprite
    /// </summary>
    public float FrameStep;

    /// <summary>
    /// Pick Frames at random instead of looping over it
    /// </summary>
    public bool RandomizeFrames;

    /// <summary>
    /// Change number of segments used to construct the line. Segments are placed randomly 
    /// about the z-axis. The more the segments, the more the "jaggedness".
    /// </summary>
    public int Points;

    /// <summary>
    /// Cuts the beam if it reaches this value
    /// </summary>
    public float MaxBeamLength;

    public float beamScale;

    /// <summary>
    /// Maps entire beam to UV. Allows sliding effect with run-time manipulation of "Time" and avoids animation overhead.
    /// Uses initialBeamOffset to randomize sliding effect.
    /// </summary>
    public bool AnimateUV;

    /// <summary>
    /// Speed vatiable for UV effect repurposed as another method to control "Speed" of the beam.
    /// </summary>
    public float UVTime;

    /// <summary>
    /// Controls playing of oscillating effect
    /// </summary>
    public bool Oscillate;
    /// <summary>
    /// Controls height of effect
    /// </summary>
    public float Amplitude;
    /// <summary>
    /// Controls time between successive calls to OnOscillate()
    /// </summary>
    public float OscillateTime;

    /// <summary>
    /// Place where beams dissapers
    /// </summary>
    public Transform rayImpact;
    /// <summary>
    /// Starting point of beams
    /// </summary>
    public Transform rayMuzzle;

    #endregion //struct-Public Members

    #region Private Members

    /// <summary>
    /// Initialized to reference line renderer attached to this object
    /// </summary>
    private LineRenderer lineRenderer;

    /// <summary>
    /// Initialized to reference beam hit from Physics.Raycast
    /// </summary>
    private RaycastHit hitPoint;

    /// <summary>
    /// Frame counter to animated texture of line
    /// </summary>
    private int frameNo;

    /// <summary>
    /// Id used to track current running timer for Frame animation
    /// </summary>
    private int FrameTimerID;

    /// <summary>
    /// Id used to track current running timer for Oscillate callback calls
    /// </summary>
    private int OscillateTimerID;

    /// <summary>
    /// Incremental value that increases as Update get called. Final value used to cut beam length.
    /// </summary>
    private float beamLength;

    /// <summary>
    /// Starting offset on UV Channel mapped from Texture. Automates start point for UV effect.
    /// </summary>
    private float initialBeamOffset;

    #endregion //class-Private Members

    #region Unity Callbacks

    #region Initialization

    /// <summary>
    /// Do mundane initializations here
    /// </summary>
    void Awake()
    {
        this.lineRenderer = GetComponent<LineRenderer>();
        // Guarded so an empty frame array is never indexed. With AnimateUV the material keeps its
        // own texture.
        if (!AnimateUV && BeamFrames.Length > 0)
            this.lineRenderer.material.mainTexture = BeamFrames[0];
        // The random start keeps several UV-scrolling beams from sliding in step.
        this.initialBeamOffset = Random.Range(0f, 5f);
    }

    void OnSpawned()
    {
        // A single frame never changes, so the frame timer needs two or more.
        if (BeamFrames.Length > 1)
            Animate();
        if (this.Oscillate && this.Points > 0)
            this.OscillateTimerID = F3DTime.time.AddTimer(this.OscillateTime, OnOscillate);
    }

    #endregion //func-Initialization

    #region Despawn
    void OnDespawned()
    {
        this.frameNo = 0;
        // Removing the timers stops their callbacks on a despawned beam. -1 marks no running
        // timer.
        if (this.FrameTimerID != -1)
        {
            F3DTime.time.RemoveTimer(this.FrameTimerID);
            this.FrameTimerID = -1;
        }
        if (this.OscillateTimerID != -1)
        {
            F3DTime.time.RemoveTimer(this.OscillateTimerID);
            this.OscillateTimerID = -1;
        }

        // Zero length pulls the impact and hit sphere back and collapses the line to two points at
        // the origin, so a reused beam starts empty.
        this.beamLength = 0;
        UpdateLength(0);
        OnOscillate();
    }
    #endregion //func-Despawn

    #region Update
    float GetRandomNoise()
    {
        return Random.Range(-this.Amplitude, this.Amplitude);
    }

    void OnFrameStep()
    {
        // Integer Random.Range excludes the upper bound, so every index is valid.
        if (RandomizeFrames)
            this.frameNo = Random.Range(0, BeamFrames.Length);

        this.lineRenderer.material.mainTexture = BeamFrames[this.frameNo];
        frameNo++;
        if (frameNo == BeamFrames.Length)
            frameNo = 0;
    }

    void OnOscillate()
    {
        // There are Points vertices per 10 units: length 25 with Points 4 gives 10. Under 2 the
        // beam is drawn as a straight two-point line.
        int newPointCount = (int)(this.beamLength / 10 * this.Points);
        if (newPointCount < 2)
        {
            this.lineRenderer.SetVertexCount(2);
            this.lineRenderer.SetPosition(0, Vector3.zero);
            this.lineRenderer.SetPosition(1, new Vector3(0, 0, beamLength));
            return;
        }

        this.lineRenderer.SetVertexCount(newPointCount);
        this.lineRenderer.SetPosition(0, Vector3.zero);
        // The ends stay on the axis. Inner vertices are spaced evenly in z (10 over 25 gives 25/9
        // ≈ 2.78) and jittered up to ±Amplitude in x and y.
        for (int i = 1; i < newPointCount - 1; i++)
        {
            this.lineRenderer.SetPosition(i, new Vector3(GetRandomNoise(), GetRandomNoise(),
                                                    (this.beamLength / (newPointCount - 1)) * i));

        }
        this.lineRenderer.SetPosition(newPointCount - 1, new Vector3(0, 0, beamLength));
    }

    void Animate()
    {
        // Frame 0 shows now, so the first timer step continues from frame 1.
        this.frameNo = 0;
        this.lineRenderer.material.mainTexture = BeamFrames[0];
        this.FrameTimerID = F3DTime.time.AddTimer(this.FrameStep, OnFrameStep);
        this.frameNo = 1;
    }

    void Update()
    {
        if (AnimateUV)
            this.lineRenderer.material.SetTextureOffset("_MainTex",
                                            new Vector2(Time.time * UVTime + this.initialBeamOffset, 0));

        this.beamLength += this.Speed * Time.deltaTime;
        if (this.beamLength > MaxBeamLength)
            this.beamLength = MaxBeamLength;
        UpdateLength(this.beamLength);
    }

    void UpdateLength(float length)
    {
        // Tiling grows with length so the texture repeats rather than stretches: beamScale 2 at
        // length 15 gives 3 repeats.
        float newScale = length * (beamScale / 10);
        this.lineRenderer.material.SetTextureScale("_MainTex", new Vector2(newScale, 1));

        // Sits 0.5 short of the tip, so at length 0 it is at -0.5.
        if (rayImpact)
            rayImpact.localPosition = new Vector3(rayImpact.localPosition.x, rayImpact.localPosition.y, length - 0.5f);

        if (HitCheck)
            this.HitCheck.center = new Vector3(0, 0, length - 0.5f);
    }
    #endregion //func-Update

    #endregion //cat-Unity Callbacks
}

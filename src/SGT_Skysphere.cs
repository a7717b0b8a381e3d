/*
 * Builds a child object with a mesh and a helper-made material that draws a sky sphere around an
 * observer camera. One of the Awake methods either creates the child and its components, or
 * rebinds the stored material to the renderer. Each Update puts the child on this object's layer,
 * rebuilds the material if it is missing, and writes the texture into it. LateUpdate then centres
 * the sphere on the observer and scales it from the camera's far plane. DestroyInstance removes
 * the child and the material.
 */
using UnityEngine;

[AddComponentMenu("Space Graphics Toolkit/Skysphere")]
[ExecuteInEditMode]
public class SGT_Skysphere : SGT_Monobehaviour
{
    [SerializeField]
    private GameObject skysphere;

    [SerializeField]
    private MeshFilter skysphereMeshFilter;

    [SerializeField]
    private MeshRenderer skysphereMeshRenderer;

    [SerializeField]
    private Material skysphereMaterial;

    [SerializeField]
    private string skysphereTechnique;

    [SerializeField]
    private Texture skysphereTexture;

    [SerializeField]
    private Camera skysphereObserver;

    [SerializeField]
    private int skysphereRenderQueue = 1000;

    private void UpdateTechnique()
    {
        // The technique name never changes, so after the first frame the material is rebuilt only
        // when it has become null.
        var newTechnique = "Variant";

        if (skysphereMaterial == null || skysphereTechnique != newTechnique)
        {
            // The old material is destroyed before it is replaced, so earlier materials do not
            // pile up.
            SGT_Helper.DestroyObject(skysphereMaterial);

            skysphereTechnique = newTechnique;
            skysphereMaterial  = SGT_Helper.CreateMaterial("Hidden/SGT/Skysphere/" + skysphereTechnique, skysphereRenderQueue);

            // Without this assignment the renderer would keep pointing at the material that was
            // just destroyed.
            skysphereMeshRenderer.sharedMaterial = skysphereMaterial;
        }
    }

    private void UpdateMaterial()
    {
        // This runs every frame, so a texture set through SkysphereTexture, whose setter leaves
        // the material alone, reaches the material on the next Update.
        skysphereMaterial.SetTexture("skysphereTexture", skysphereTexture);
    }

    private void UpdateLayer()
    {
        SGT_Helper.SetLayer(skysphere, gameObject.layer);
    }

    /// <summary>
    /// Other members use skysphereMeshRenderer and skysphereMeshFilter, so this must run before
    /// anything that touches them.
    /// </summary>
    public void AwakeOriginal()
    {
        skysphere           = SGT_Helper.CreateGameObject("Skysphere", gameObject);
        skysphereMeshFilter = skysphere.AddComponent<MeshFilter>();

        skysphereMeshRenderer = skysphere.AddComponent<MeshRenderer>();
    }

    public void AwakeDuplicate()
    {
        skysphereMaterial    = SGT_Helper.CreateMaterial(skysphereMaterial);
        skysphereMeshRenderer.sharedMaterial = skysphereMaterial;
    }

    public void AwakeInstance()
    {
        skysphereMeshRenderer.sharedMaterial = skysphereMaterial;
    }

    public void AwakeAgain()
    {
        SGT_Helper.SetRenderQueue(skysphereMaterial, skysphereRenderQueue);
    }

    public void Start()
    {
        SGT_LayerBroadcaster.FindAndSet(gameObject);

        // The found camera overwrites whatever observer was assigned earlier.
        skysphereObserver = SGT_ObserverBroadcaster.Find(gameObject, skysphereObserver);
    }

    public void OnEnable()
    {
        SGT_Helper.Enable(skysphereMeshRenderer);
    }

    public void OnDisable()
    {
        SGT_Helper.Disable(skysphereMeshRenderer);
    }

    /// <summary>
    /// ExecuteInEditMode makes this run in the editor too, so the layer, material and texture stay
    /// current while editing.
    /// </summary>
    public void Update()
    {
        if (Application.isEditor == true)
        {
            SGT_Helper.HideWireframe(skysphereMeshRenderer);
            SGT_Helper.HideGameObject(skysphere);
        }

        UpdateLayer();
        UpdateTechnique();
        UpdateMaterial();
    }

    public void LateUpdate()
    {
        if (skysphereObserver != null)
        {
            // For example, a far distance of 1000 gives a scale of 900 on each axis.
            var skysphereScale     = SGT_Helper.NewVector3(skysphereObserver.far) * 0.9f;
            var skyspherePosition = skysphereObserver.transform.position;

            // The transform is written only when the value differs, which avoids a change every
            // frame.
            if (SGT_Helper.Approximately(skysphere.transform.localScale, skysphereScale) == false)
            {
                skysphere.transform.localScale = skysphereScale;
            }

            if (SGT_Helper.Approximately(skysphere.transform.position, skysphereObserver.transform.position) == false)
            {
                skysphere.transform.position = skyspherePosition;
            }
        }
    }

    public void DestroyInstance()
    {
        SGT_Helper.DestroyGameObject(skysphere);

        SGT_Helper.DestroyObject(skysphereMaterial);
    }

    public void ListenObserver(Camera listen)
    {
        skysphereObserver = listen;
    }

    public Mesh SkysphereMesh
    {
        get
        {
            return skysphereMeshFilter.sharedMesh;
        }

        set
        {
            if (value != SkysphereMesh)
            {
                skysphereMeshFilter.sharedMesh = value;
            }
        }
    }

    public int SkysphereRenderQueue
    {
        get
        {
            return skysphereRenderQueue;
        }

        set
        {
            skysphereRenderQueue = value;

            // The render queue is pushed to the material at once, while AwakeAgain applies the
            // stored value again on wake.
            SGT_Helper.SetRenderQueue(skysphereMaterial, skysphereRenderQueue);
        }
    }

    public Texture SkysphereTexture
    {
        get
        {
            return skysphereTexture;
        }

        set
        {
            if (value != skysphereTexture)
            {
                skysphereTexture = value;
            }
        }
    }

    public Camera SkysphereObserver
    {
        get
        {
            return skysphereObserver;
        }

        set
        {
            skysphereObserver = value;
        }
    }

    public override Object[] UndoTargets
    {
        get
        {
            // The mesh filter and material are listed so that changes to them are recorded for
            // undo along with this component.
            return new Object[] { this, skysphereMeshFilter, skysphereMaterial };
        }
    }
}

/*
 * Covers the screen with a mask sprite that the player erases with a finger. A splash resets a 100
 * by 100 coverage grid and scales the mask up; when the tween ends, the mask's world bounds are
 * stored and erasing is enabled. Each frame, Update turns the held pointer into image coordinates.
 * OnPostRender then stamps the eraser material into the camera's render texture, which the mask
 * material samples, and marks the covered grid cells. Past PercentageUntilDone, or on a clear
 * event, the mask is hidden and the hammer re-enabled.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;

public class MaskCamera : MonoBehaviour
{
    public int PercentageUntilDone;

    public int ImageWidth;
    public int ImageHeight;

    public SpriteRenderer MaskRenderer;

    public float SplashSize = 1.5f;

    [Space]
    public Material EraserMaterial;
    public Camera MaskCam;

    public BoxCollider MaskCollider;

    /// <summary>
    /// Requests one transparent clear of the render target on the next post-render.
    /// </summary>
    private bool firstFrame;

    private Vector2? newHolePosition;

    private Vector2 imageSize;

    private bool _splashOnCamera = false;
    /// <summary>
    /// Coverage grid over the mask in normalized image space, one cell per hundredth on each axis;
    /// 1 marks an erased cell.
    /// </summary>
    private int[,] _erased;

    private Rect ScreenRect;

    private RenderTexture rt;
    private Texture2D tex;

    private bool _isPaused;

    private void OnEnable()
    {
        GameEvents.OnGamePaused += GamePaused;
        EnemyEvents.OnShowSplash += ShowSplash;
        GameEvents.OnClear += Erased;
    }

    private void OnDisable()
    {
        GameEvents.OnGamePaused -= GamePaused;
        EnemyEvents.OnShowSplash -= ShowSplash;
        GameEvents.OnClear -= Erased;
    }

    private void GamePaused(bool isPaused)
    {
        _isPaused = isPaused;
    }

    private void ShowSplash()
    {
        for (int i = 0; i < 100; i++)
        {
            for (int j = 0; j < 100; j++)
            {
                _erased[i, j] = 0;
            }
        }
        MaskRenderer.enabled = true;
        MaskRenderer.transform.DOScale(SplashSize, 0.1f).OnComplete(TweenFinished);
        MaskCollider.enabled = true;
    }

    public void Update()
    {
        if (IsTouchingUI())
            return;

        // Reset each frame so OnPostRender stamps only while the pointer is held over the mask.
        newHolePosition = null;

        if (Input.GetMouseButton(0) && _splashOnCamera && !_isPaused)
        {
            var mousePos = Input.mousePosition;
            var point = (Vector2)MaskCam.ScreenToWorldPoint(mousePos);

            var rect = ScreenRect;

            if (rect.Contains(point))
            {
                // Maps the world point to image pixels: with ImageWidth 512 and a rect spanning x
                // 0 to 4, x 1 maps to 128.
                newHolePosition = new Vector2(ImageWidth * (point.x - rect.xMin) / rect.width, ImageHeight * (point.y - rect.yMin) / rect.height);
            }
        }
    }

    bool IsTouchingUI()
    {
        bool isTouching = false;
        if (Input.touchCount > 0)
        {
            isTouching = EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId);
        }
        return isTouching;
    }

    private void EraseBrush(Vector2 imageLocalPosition)
    {
        var mat = EraserMaterial;

        var imageCentered = new Rect(0, 0, 1, 1);

        // Brush rectangle in normalized 0..1 space, centred on the point and sized by the eraser
        // texture: a 64-pixel brush at x 256 in a 512-wide image gives xMin 0.4375 and width
        // 0.125.
        var penRect = new Rect(
                        (imageLocalPosition.x - 0.5f * mat.mainTexture.width) / imageSize.x,
                        (imageLocalPosition.y - 0.5f * mat.mainTexture.height) / imageSize.y,
                        mat.mainTexture.width / imageSize.x,
                        mat.mainTexture.height / imageSize.y
                        );
        GL.PushMatrix();
        // LoadOrtho maps drawing to 0..1 viewport space, so the normalized brush rectangle is
        // drawn directly.
        GL.LoadOrtho();

        for (int i = 0; i < mat.passCount; i++)
        {
            mat.SetPass(i);
            GL.Begin(GL.QUADS);

            GL.Color(Color.white);
            GL.TexCoord2(imageCentered.xMin, imageCentered.yMax);
            GL.Vertex3(penRect.xMin, penRect.yMax, 0);

            GL.TexCoord2(imageCentered.xMax, imageCentered.yMax);
            GL.Vertex3(penRect.xMax, penRect.yMax, 0);

            GL.TexCoord2(imageCentered.xMax, imageCentered.yMin);
            GL.Vertex3(penRect.xMax, penRect.yMin, 0);

            GL.TexCoord2(imageCentered.xMin, imageCentered.yMin);
            GL.Vertex3(penRect.xMin, penRect.yMin, 0);

            GL.End();
        }

        GL.PopMatrix();

        // Grid indices are the normalized bounds times 100, clamped to the grid; in the example
        // above, cells 43 through 55 are marked.
        int xMin = Mathf.Clamp((int)(penRect.xMin * 100), 0, 100);
        int xMax = Mathf.Clamp((int)(penRect.xMax * 100), 0, 100);

        int yMin = Mathf.Clamp((int)(penRect.yMin * 100), 0, 100);
        int yMax = Mathf.Clamp((int)(penRect.yMax * 100), 0, 100);

        for (int i = xMin; i < xMax; i++)
        {
            for (int j = yMin; j < yMax; j++)
            {
                _erased[i, j] = 1;
            }
        }

        PorcentageComplete();
    }

    private void PorcentageComplete()
    {
        int sum = 0;
        for (int i = 0; i < 100; i++)
        {
            for (int j = 0; j < 100; j++)
            {
                if (_erased[i, j] == 1)
                {
                    sum++;
                }
            }
        }

        // sum / 100 is the erased percentage of the 10,000 cells; the enabled check stops
        // completion from repeating after the mask is hidden.
        if (sum / 100f > PercentageUntilDone && MaskRenderer.enabled)
        {
            GameEvents.CameraMaskCleanWithFinger();
            Erased();
        }
    }

    private void Erased()
    {
        GL.Clear(false, true, new Color(0, 0, 0, 0));
        MaskRenderer.enabled = false;
        MaskRenderer.transform.localScale = Vector3.zero;
        MaskCollider.enabled = false;
        GameEvents.CameraMaskClean();
        GameEvents.EnableHammer();
    }

    public IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        firstFrame = true;
        // The grid exists only after this first frame, so a splash must come after Start reaches
        // this point.
        _erased = new int[100, 100];

        rt = new RenderTexture(Screen.width, Screen.height, 2, RenderTextureFormat.Default);
        yield return rt.Create();

        Graphics.Blit(tex, rt);

        // The camera renders into rt and the mask material reads it as _MaskTex, so what is erased
        // here shapes the visible mask.
        GetComponent<Camera>().targetTexture = rt;
        MaskRenderer.material.SetTexture("_MaskTex", rt);


        imageSize = new Vector2(ImageWidth, ImageHeight);
    }

    public void TweenFinished()
    {
        ScreenRect.x = MaskRenderer.bounds.min.x;
        ScreenRect.y = MaskRenderer.bounds.min.y;
        ScreenRect.width = MaskRenderer.bounds.size.x;
        ScreenRect.height = MaskRenderer.bounds.size.y;
        // Requests a fresh clear, so each new splash starts erasing from an empty texture.
        firstFrame = true;
        _splashOnCamera = true;
    }

    public void OnPostRender()
    {
        if (firstFrame)
        {
            firstFrame = false;
            GL.Clear(false, true, new Color(0, 0, 0, 0));
        }

        if (newHolePosition != null)
        {
            EraseBrush(newHolePosition.Value);
        }
    }
}

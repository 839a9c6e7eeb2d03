/*
 * On-device debug overlay drawn with immediate mode GUI. Update measures the frame rate and opens
 * the overlay when five fingers touch the screen. OnGUI draws the frame time, the last captured
 * error and log lines, and three buttons: one silences particles, one activates ThingsToEnable and
 * one closes the overlay. ForceDebug keeps the overlay open from the Inspector.
 */
using Midelio;
using UnityEngine;

public class MobileDebug : MonoBehaviour
{
    private int _frameCount = 0;
    private float _dt = 0.0f;
    private float _fps = 0.0f;

    public bool ForceDebug = false;

    public GameObject[] ThingsToEnable;


    string _msgError;
    string _msgLog;


    bool _enableGui;


    void OnGUI()
    {
        if (_enableGui || ForceDebug)
        {
            ShowFPSOnUI();
            ShowDebugOnUI();
            ShowButtons();
        }
    }

    void ShowButtons()
    {
        int width = Screen.width;
        int height = Screen.height;


        // Buttons are squares a tenth of the screen wide; at width 1080 the size is 108, placing
        // them at x 108, 486 and 864, all at y 108.
        float size = (width * 10f) / 100;

        float yPos = size;

        float xPos = size;
        if (GUI.Button(new Rect(xPos, yPos, size, size), "P"))
        {
            DeactivateAllParticles();
        }

        xPos = width / 2 - size / 2f;
        if (GUI.Button(new Rect(xPos, yPos, size, size), "L"))
        {
            EnableAllObjs();
        }

        xPos = width - size - size;
        if (GUI.Button(new Rect(xPos, yPos, size, size), "X"))
        {
            _enableGui = false;
            ForceDebug = false;
        }
    }

    void DeactivateAllParticles()
    {

        // FindObjectsOfTypeAll also returns inactive objects and prefab assets, so their particle
        // limits are zeroed too.
        ParticleSystem[] ps = Resources.FindObjectsOfTypeAll<ParticleSystem>();

        foreach (var item in ps)
        {
            ParticleSystem.MainModule main = item.main;

            main.maxParticles = 0;
        }
    }


    void ShowFPSOnUI()
    {
        int width = Screen.width;
        int height = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, width, height * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        // Font size is 4 percent of screen height using integer math, so a height of 1920 pixels
        // gives 76.
        style.fontSize = height * 2 / 50;
        style.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);

        float msec = 1000f / _fps;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, _fps);
        GUI.Label(rect, text, style);
    }

    void ShowDebugOnUI()
    {
        int width = Screen.width;
        int height = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, width, height);
        style.alignment = TextAnchor.LowerLeft;
        style.fontSize = height * 2 / 100;
        style.normal.textColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
        style.wordWrap = true;

        string debugMsg = string.Empty;

        // Text appears only once an error has been captured, and then shows the last error
        // followed by the last log line.
        if (_msgError != null)
            debugMsg = _msgError + _msgLog;

        GUI.Label(rect, debugMsg, style);
    }

    float _updateRate = 4.0f;
    float mydT;

    void Update()
    {
        _frameCount++;
        _dt += Time.deltaTime;

        // Frame rate is averaged over windows just over a quarter second long; 15 frames in 0.26
        // seconds gives about 57.7.
        if (_dt > 1.0f / _updateRate)
        {
            _fps = _frameCount / _dt;
            _frameCount = 0;
            _dt = 0f;
        }

        if (Input.touchCount == 5)
        {
            _enableGui = true;
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            EnableAllObjs();
        }
    }
    [ContextMenu("EnableAllObjs")]
    public void EnableAllObjs()
    {
        foreach (GameObject obj in ThingsToEnable)
        {
            if (obj != null)
            {
                obj.SetActive(true);
            }
        }
    }

    void OnEnable()
    {
        Application.logMessageReceived += DebugMsg;
    }
    void OnDisable()
    {
        Application.logMessageReceived -= DebugMsg;
    }

    void DebugMsg(string logString, string stackTrace, LogType type)
    {
        // Only errors and plain logs are kept, each replacing the previous one; warnings, asserts
        // and exceptions are ignored.
        if (type == LogType.Error)
        {
            _msgError = logString;
        }

        if (type == LogType.Log)
        {
            _msgLog = logString;
        }
    }
}

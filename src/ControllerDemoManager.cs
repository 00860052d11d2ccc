/*
 * Declares inspector references for a controller demo: a pivot, a message canvas and text, and
 * cube materials for inactive, hover and active states, plus cursor, selection and drag fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class ControllerDemoManager : MonoBehaviour
{
    public GameObject controllerPivot;
    public GameObject messageCanvas;
    public Text messageText;
    public Material cubeInactiveMaterial;
    public Material cubeHoverMaterial;
    public Material cubeActiveMaterial;

    Renderer controllerCursorRenderer;
    GameObject selectedObject;
    bool dragging = false;
}

/*
 * Captures a frame of the main camera into a RenderTexture shown by the RawImage, and does so each
 * time the object is enabled. The camera is switched on just for the capture, and its post effects
 * are enabled only during the render and left disabled afterwards. An existing texture is reused,
 * so it keeps the size of its first capture. Clear, or UpdateImage(true), destroys it so the next
 * capture allocates one at the camera's current pixel size.
 */
using System.Collections.Generic;
using System.Linq;
using UnityStandardAssets.ImageEffects;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class BackgroundImage : MonoBehaviour {
    private Camera m_mainCamera;
    private RawImage m_backgroundImage;
    public List<PostEffectsBase> Components = new List<PostEffectsBase>();

    private void Awake() {
        m_mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        m_backgroundImage = GetComponent<RawImage>();
        // Replaces any inspector list with the camera's own post effect components.
        Components = m_mainCamera.GetComponents<PostEffectsBase>().ToList();
    }

    private void OnEnable() {
        UpdateImage();
    }

    public void UpdateImage(bool clear = false) {
        if (m_mainCamera == null) {
            return;
        }

        bool wasEnabled = m_mainCamera.enabled;
        m_mainCamera.enabled = true;
        if (clear) {
            Clear();
        }

        m_backgroundImage.texture = RTImage(m_mainCamera, m_backgroundImage.texture as RenderTexture);
        m_mainCamera.enabled = wasEnabled;
    }

    public void Clear() {
        if (m_backgroundImage != null && m_backgroundImage.texture != null) {
            DestroyImmediate(m_backgroundImage.texture);
            m_backgroundImage.texture = null;
        }
    }

    private RenderTexture RTImage(Camera cam, RenderTexture rt = null) {
        if (rt == null) {
            rt = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 0, RenderTextureFormat.Default);
        }

        cam.targetTexture = rt;
        foreach (PostEffectsBase c in Components) {
            c.enabled = true;
        }

        cam.Render();
        foreach (PostEffectsBase c in Components) {
            c.enabled = false;
        }

        cam.targetTexture = null;

        return rt;
    }
}

/*
 * Renders a certificate off screen and passes the image to the browser page. Print sets the
 * content, has a dedicated camera draw the hidden canvas into a RenderTexture, copies that into a
 * Texture2D, and sends it as Base64 PNG through Application.ExternalCall. The camera and canvas
 * stay inactive except during a print.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CertificatePrinter : MonoBehaviour
{
    [SerializeField] private CertificateControl _certificate;
    [SerializeField] private Camera _camera;
    [SerializeField] private Transform _canvas;
    [SerializeField] private int _width = 1024;
    [SerializeField] private int _height = 768;

    void Awake()
    {
        _camera.gameObject.SetActive(false);
    }

    void Start()
    {
        _canvas.gameObject.SetActive(false);
    }

    public void Print(CertificateControl.Content content)
    {
        StartCoroutine(Print_CR(content));
    }

    IEnumerator Print_CR(CertificateControl.Content content)
    {
        // The 24 is the depth buffer bit count. Both textures take the serialized _width and
        // _height, which default to 1024 by 768.
        RenderTexture renderTexture = new RenderTexture(_width, _height, 24);
        Texture2D texture = new Texture2D(_width, _height);

        _camera.targetTexture = renderTexture;
        _camera.gameObject.SetActive(true);
        _canvas.gameObject.SetActive(true);

        _certificate.SetContent(content);

        // Waiting for the end of the frame lets the new content apply before the manual Render
        // call draws it.
        yield return new WaitForEndOfFrame();

		_camera.Render();

        // ReadPixels copies from whichever RenderTexture is active, so the target is made active
        // only for the copy and the previous one is restored. Apply then uploads the pixels.
        RenderTexture old = RenderTexture.active;
        RenderTexture.active = renderTexture;
        texture.ReadPixels(new Rect(0,0,_width,_height), 0, 0);
        RenderTexture.active = old;
        texture.Apply();


        _camera.gameObject.SetActive(false);
        _canvas.gameObject.SetActive(false);
        _camera.targetTexture = null;
        Destroy(renderTexture);
        // Encoding reads the texture's pixels, so it must run before the texture is destroyed.
        string encoded = Convert.ToBase64String(texture.EncodeToPNG());
        Destroy(texture);
        Application.ExternalCall("printImage", encoded);

    }


}

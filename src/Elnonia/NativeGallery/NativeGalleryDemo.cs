using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Events;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Elnonia.NativeGallery {
    public class NativeGalleryDemo : MonoBehaviour {

        Texture2D textureGotten;
        string lastFileNamePicked = string.Empty;
        public bool useOnGUI = false;
        public RawImage preview;
        public GameObject panelButtons;
        public RectTransform resultPanel;
        public int maxImages = 10, maxSize = 1024;

        void OnEnable() {
            
            panelButtons.SetActive(true);
            panelButtons.transform.SetAsLastSibling();

        }
        public void OnOpenGalleryButtonClicked() {
            ClearResults();

            NativeGalleryController.OpenGallery((tex) =>
            {
                if (tex != null) {
                    ShowTextures(new Texture2D[] { tex });
                } else {
                    Debug.LogError("Error no texture returned");
                }
            });
        }

        public void OnPickMultipleImagesClicked() {
            ClearResults();

            List<Texture2D> resultTextures = new List<Texture2D>();

            NativeGalleryController.OpenMultipleImagePicker(maxImages,
                maxSize,
                (tex, texid, okay, strerr) =>
                {
                    Debug.Log("Texture callback #" + texid + " ");
                    if (tex != null && okay) {
                        resultTextures.Add(tex);
                    } else if (okay == false) {
                        Debug.LogError("Error: loading texture : " + strerr);
                    } else {
                        Debug.LogError("Error: Unknown error ; texture is null");
                    }
                    return true;
                },
                (ok, cancelled, strErrorMsg) =>
                {
                    Debug.Log("done loading textures; number results = " + resultTextures.Count);
                    if (ok && !cancelled) {
                        //everything okay
                        ShowTextures(resultTextures.ToArray());
                    } else if (cancelled) {
                        Debug.Log("User cancelled");
                    } else if (ok == false) {
                        Debug.LogError("Error: picking multiple images : " + strErrorMsg);
                    } else {
                        Debug.LogError("Error: Unknown error when picking multiple textures");
                    }
                });
        }

        public void OnPickOneImageWithMultiImagePicker() {
            ClearResults();

            List<Texture2D> resultTextures = new List<Texture2D>();

            NativeGalleryController.OpenMultipleImagePicker(1, maxSize,
                (tex, texid, okay, strerr) =>
                {
                    Debug.Log("Texture callback #" + texid + " ");
                    if (tex != null && okay) {
                        resultTextures.Add(tex);
                    } else if (okay == false) {
                        Debug.LogError("Error: loading texture : " + strerr);
                    } else {
                        Debug.LogError("Error: Unknown error ; texture is null");
                    }
                    return true;
                },
                (ok, cancelled, strErrorMsg) =>
                {
                    Debug.Log("done loading textures; number results = " + resultTextures.Count);
                    if (ok && !cancelled) {
                        //everything okay
                        ShowTextures(resultTextures.ToArray());


                    } else if (cancelled) {
                        Debug.Log("User cancelled");
                    } else if (ok == false) {
                        Debug.LogError("Error: picking multiple images : " + strErrorMsg);
                    } else {
                        Debug.LogError("Error: Unknown error when picking multiple textures");
                    }
                });
        }


        public void OnImportAllClicked() {
            ClearResults();

            List<Texture2D> resultTextures = new List<Texture2D>();
            int numTexturesImported = 0;

            int totalnumberofphotoswilltryandimport = NativeGalleryController.ImportAllImages(
                maxSize,
                (tex, okay, strerr) =>
                {
                    if (tex != null && okay) {
                        numTexturesImported++;
                        resultTextures.Add(tex);

                    } else if (okay == false) {
                        Debug.LogError("Error loading texture : " + strerr);
                    } else {
                        Debug.LogError("Unknown error: texture is null");
                    }
                    return true;
                },
                (ok, cancelled, strErrorMsg) =>
                {
                    //done
                    if (ok && !cancelled) {
                        //everything okay
                        ShowTextures(resultTextures.ToArray());
                    } else if (cancelled) {
                        Debug.Log("user cancelled");
                    } else if (ok == false) {
                        Debug.LogError("Error picking multiple images : " + strErrorMsg);
                    } else {
                        Debug.LogError("Unknown error when picking multiple textures");
                    }
                });
        }

        public void OnTestClicked() {
            Texture2D onetexture = Resources.Load<Texture2D>("meme1");
            List<Texture2D> bigDemoList = new List<Texture2D>();
            int nTexToGenerate = UnityEngine.Random.Range(0, 300);
            for (int i = 0; i < nTexToGenerate; i++) {

                bigDemoList.Add(onetexture);
            }
            ShowTextures(bigDemoList.ToArray());
        }



        /// <summary>
        /// Clear the panel that has list of previously opened textures
        /// </summary>
        void ClearResults() {
            if (resultPanel == null) {
                Debug.LogError("Error result panel referance is not set");
                return;
            }

            for (int i = 0; i < resultPanel.childCount; i++) {
                Transform go = resultPanel.GetChild(i);
                RawImage rr = go.GetComponent<RawImage>();
                rr.texture = null;
                Destroy(go.gameObject);
            }
            Resources.UnloadUnusedAssets();
        }
        /// <summary>
        /// Show array of textures in the result panel by dynamically generating
        /// RawImages as children of resultPanel
        /// </summary>
        /// <param name="textures"></param>
        void ShowTextures(Texture2D[] textures) {

            //how many x and y
            int cols = (textures.Length > 1 ? Mathf.CeilToInt(Mathf.Sqrt(textures.Length)) : 1);
            int rows = (textures.Length > 1 ? Mathf.CeilToInt((float)textures.Length / cols) : 1);
            Debug.Log("rows = " + rows + " cols = " + cols);
            if (textures.Length == 0) {
                Debug.Log("ShowTextures - No textures to display");
                return;
            }
            Debug.Log("ShowTextures #" + textures.Length);

            int k = 0;
            float w_frac = 1f / (float)rows, h_frac = 1f / (float)cols; //[zero, 1] coordinates
            if (textures.Length > 0) {
                for (int gridrow = 0; gridrow < rows; gridrow++) {
                    for (int gridcol = 0; gridcol < cols && k < textures.Length; gridcol++) {

                        float x0 = gridrow * w_frac; //[zero,one] coordinates
                        float y0 = gridcol * h_frac; //[zero,one] coordinates

                        string myname = "cell-" + gridrow + "," + gridcol;
                        GameObject go = new GameObject(myname);
                        RectTransform rt = go.AddComponent<RectTransform>();
                        RawImage ri = go.AddComponent<RawImage>();
                        rt.SetParent(resultPanel, false);
                        rt.localPosition = Vector3.zero;

                       
                        rt.anchorMin = new Vector2(x0, y0);
                        rt.anchorMax = new Vector2(x0 + w_frac, y0 + h_frac);
                        rt.offsetMin = rt.offsetMax = Vector2.zero;
                        ri.texture = textures[k];

                        Debug.Log("Created " + go.name + "; w/h=" + w_frac + "," + h_frac + " - with texture:" + textures[k].name);
                        k++;
                    }
                }
            }

        }
    }
}

/*
 * Keeps a second camera's orthographic size matched to the main camera. Crop copies a world-space
 * region of that camera's render texture into a new Texture2D and hands it to a callback at the
 * end of the frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hcg;
using Five;

namespace Water
{
    public class LineCamera : SceneSingleton<LineCamera>
    {
        public Camera targetCamera;

        private void Update()
        {
            targetCamera.orthographicSize = CameraEx.Instance.Camera.orthographicSize;
        }

        public void Crop(Bounds bounds, System.Action<Texture2D> callback)
        {
            StartCoroutine(CropCoroutine(bounds, callback));
        }

        IEnumerator CropCoroutine(Bounds bounds, System.Action<Texture2D> callback)
        {
            // Reads at end of frame so the render texture holds this frame's finished image.
            yield return Wait.ForEndOfFrame;

            // size is the view's world height and is also used for the width, so the view is
            // treated as size by size units, with world -size/2 at pixel 0.
            float size = this.targetCamera.orthographicSize * 2;
            Texture2D texture = new Texture2D(
                (int)(bounds.size.x / size * this.targetCamera.targetTexture.width),
                (int)(bounds.size.y / size * this.targetCamera.targetTexture.height),
                TextureFormat.ARGB32,
                false);
            texture.filterMode = FilterMode.Point;

            // Example: orthographicSize 5 gives size 10; on a 1024-wide texture, bounds from x -2
            // to 2 give a 409-pixel width starting at pixel 307.2.
            float x = bounds.min.x + size * .5f;
            float y = bounds.min.y + size * .5f;
            Rect rect = new Rect(
                x / size * this.targetCamera.targetTexture.width,
                y / size * this.targetCamera.targetTexture.height,
                texture.width,
                texture.height);
            RenderTexture.active = this.targetCamera.targetTexture;
            texture.ReadPixels(rect, 0, 0);
            texture.Apply();

            // Nothing here destroys the texture; it is passed on to the callback.
            callback(texture);
        }
    }
}

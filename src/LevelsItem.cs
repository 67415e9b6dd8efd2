/*
 * Shows one level cell with its preview, stars, completion check and lock state. Taps on an
 * unlocked cell are forwarded to the onClick callback set by its creator, and taps on a locked
 * cell show a popup instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Five;
using Hcg;
using Facebook.Unity;
using TMPro;

namespace Water
{
    public class LevelsItem : MonoBehaviour
    {
        /// <summary>
        /// Receives the level number, and is invoked only while the lock panel is hidden.
        /// </summary>
        public System.Action<long> onClick;

        public RawImage previewImage;
        public long level;

        public Image[] starImages;
        public Image checkImage;
        public TextMeshProUGUI levelText;
        public RectTransform panelLocked;

        [Header("Sprites")]
        public Sprite starActive;
        public Sprite starInactive;


        public void SetUnlocked(bool unlocked)
        {
            this.panelLocked.gameObject.SetActive(!unlocked);
        }

        public void SetStar(int stars)
        {
            // Example: with three star images and stars 2, the first two get starActive and the
            // third gets starInactive.
            for (int i = 0; i < starImages.Length; i++)
                if (i < stars)
                    starImages[i].sprite = this.starActive;
                else
                    starImages[i].sprite = this.starInactive;

            // Any star at all marks the level as completed and shows the check.
            this.checkImage.gameObject.SetActive(stars > 0);
            this.levelText.text = level.ToString();
        }

        private void OnDestroy()
        {
            // Only custom preview textures are destroyed here; other previews are left alone.
            if (AppController.Instance.HasCustomLevelPreview(level)
                && this.previewImage.texture != null)
            {
                Destroy(this.previewImage.texture);
                this.previewImage.texture = null;
            }
        }

        public void OnClick()
        {
            if (this.panelLocked.gameObject.activeSelf)
            {
                MNPopup popup = new MNPopup(
                    "locked".GetText(),
                    "locked_description".GetText());
                popup.AddAction("ok".GetText(), () => { });
                popup.Show();
                return;
            }

            onClick(level);
        }
    }
}

using System.Collections.Generic;
using Five;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Water
{
	/// <summary>
	/// One chapter tile of the level-select screen: preview, level range, stars and lock.
	/// </summary>
	public class LevelsCategoryItem : MonoBehaviour
	{
		public System.Action<int> onClick;

		public RawImage previewImage;
		public TextMeshProUGUI chapterText;
		public TextMeshProUGUI rangeText;
		public TextMeshProUGUI starText;
		public RectTransform panelLocked;

		private int chapter;
		private long firstLevel;

		public void SetContent(int chapter, Texture2D preview, string range, string stars, long firstLevel, bool unlocked)
		{
			this.chapter = chapter;
			this.firstLevel = firstLevel;
			previewImage.texture = preview;
			chapterText.text = "chapter_title".GetText(new Dictionary<string, string> { { "0", chapter.ToString() } });
			rangeText.text = range;
			starText.text = stars;
			panelLocked.gameObject.SetActive(!unlocked);
		}

		public void OnClick()
		{
			onClick?.Invoke(chapter);
		}

		private void OnDestroy()
		{
			// The preview is the chapter's first level's; only a custom one is freed here.
			if (AppController.Instance.HasCustomLevelPreview(firstLevel) && previewImage.texture != null)
			{
				Destroy(previewImage.texture);
				previewImage.texture = null;
			}
		}
	}
}

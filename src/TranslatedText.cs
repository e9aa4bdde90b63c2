/*
 * Fills a UI Text with the translation of textId and keeps it current. Awake stores the font size,
 * translates once, registers Translate as a language-change observer and picks the font, and
 * OnDestroy unregisters it. Each Translate call first chooses the font for the current language
 * and then writes the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslatedText : MonoBehaviour {

	public string textId;
	public bool toUpper;
	public bool reduceSize = true;
	
	private UnityEngine.UI.Text text;
	private int originalTextSize;
	private int reducedTextSize;
	
	public Text LblText	{
		get{
			if(text == null){				
				text = gameObject.GetComponent<UnityEngine.UI.Text>();
			}
			
			return text;
		}
	}

	void Awake()
	{
		originalTextSize = LblText.fontSize;
		// The reduced size is truncated; for example, a size of 24 gives 19.
		reducedTextSize = (int)(LblText.fontSize * 0.8f);
		
		if(textId != string.Empty)
		{
			Translate();	
		}

		TranslationManager.Instance.AddLanguageChangedObserver(Translate);
		RefreshFontToUse ();
	}
	
	public void Translate()
	{
		RefreshFontToUse ();
		
		if(textId != string.Empty)
		{
			string translated = TranslationManager.Instance.Translate(textId);
			
			// Literal backslash-n sequences in translations become real line breaks.
			translated = translated.Replace ("\\n", System.Environment.NewLine);
			
			if(toUpper){

				translated = translated.ToUpper();
			}
			
			LblText.text = translated;
		}
	}

	void OnDestroy()
	{
		TranslationManager.Instance.RemoveLanguageChangedObserver(Translate);
	}
	
	public void RefreshFontToUse()
	{
		// The listed language codes use the built-in Arial font. When reduceSize is set, ja and zh
		// also get the smaller fixed size, and the others keep the original size with best fit.
		if(TranslationManager.Instance.GetLanguageCode() == "ja" || TranslationManager.Instance.GetLanguageCode() == "ko" || TranslationManager.Instance.GetLanguageCode()=="zh" || TranslationManager.Instance.GetLanguageCode()=="ru"  || TranslationManager.Instance.GetLanguageCode()=="gr"  || TranslationManager.Instance.GetLanguageCode()=="th" || TranslationManager.Instance.GetLanguageCode()=="vn")
		{
			Font fontJapanese = (Font) Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");

			if((TranslationManager.Instance.GetLanguageCode()=="ja" || TranslationManager.Instance.GetLanguageCode()=="zh") && reduceSize){
				LblText.fontSize = reducedTextSize;
				LblText.resizeTextForBestFit = false;
			}else{
				LblText.fontSize = originalTextSize;
				LblText.resizeTextForBestFit = true;
			}
			LblText.font = fontJapanese;
		}
		else
		{
			// The font is swapped only when a different one is in place, so repeated refreshes
			// don't reload the resource.
			if(!LblText.font.name.ToLower().Contains("jaapokki"))
			{
				Font fontJaapokki = Resources.Load<Font>("Fonts/Jaapokki-Regular") ;

				// The text field is already filled at this point, because LblText was read just
				// above.
				text.fontSize = originalTextSize;
				text.resizeTextForBestFit = true;

				LblText.font = fontJaapokki;
			}
		}
	}
	
	public void ClearText()
	{
		LblText.text = string.Empty;
	}

}

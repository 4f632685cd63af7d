/*
 * Looks up a text by ID, applies the shared font to it, and can make it flicker. Awake fills empty
 * renderer and text-mesh arrays from this object's own components. It then gives each text mesh
 * the in-game or UI font, line spacing and font material, and writes the looked-up text unless
 * ignoreText is set. Update fades the renderers' alpha toward a random target from alphaRange over
 * a random time from delayRange, then picks a new target.
 */
using UnityEngine;

public class InGameText : MonoBehaviour 
{
	public int textID;
	public MeshRenderer[] textRenderers;
	public TextMesh[] textMeshes;
	public bool ignoreText;
	float animTime;
	float animDelay = 0.1f;
	public bool enableEffect = true;
	public Vector2 alphaRange = Vector2.zero;
	public Vector2 delayRange = Vector2.zero;
	float prevAlpha = 1.0f;
	float currAlpha = 1.0f;
	float epsilon = 0.00000011921f;
	public bool inGameText = true;

	void Awake()
	{
		if(textRenderers == null || textRenderers.Length == 0)
		{
			MeshRenderer mr = GetComponent<MeshRenderer>();
			if(mr != null)
			{
				textRenderers = new MeshRenderer[1];
				textRenderers[0] = mr;
			}
		}

		if(textMeshes == null || textMeshes.Length == 0)
		{
			TextMesh txt = GetComponent<TextMesh>();
			if(txt != null)
			{
				textMeshes = new TextMesh[1];
				textMeshes[0] = txt;
			}
		}

		string retMessage = SceneMgr.GetText(textID);
		Font newFont = (inGameText == true) ? SceneMgr.GetFontMgr().GetInGameFont() : SceneMgr.GetFontMgr().GetUIFont();
		for(int i = 0; i < textMeshes.Length; ++i)
		{
			textMeshes[i].font = newFont;
			textMeshes[i].lineSpacing = (inGameText == true) ? 
				SceneMgr.GetFontMgr().GetLineSpacingOfInGameFont() : SceneMgr.GetFontMgr().GetLineSpacingOfUiFont();

			Renderer rend = textMeshes[i].GetComponent<Renderer>();
			if(rend != null && rend.sharedMaterial != null)
			{
				rend.sharedMaterial = newFont.material;
			}
			
			if(ignoreText == false)
			{
				textMeshes[i].text = retMessage;
			}
		}
	}

	void Update()
	{
		if(enableEffect == true && textRenderers.Length > 0)
		{
			// The blend fraction goes from 0 to 1 as animTime reaches animDelay. For example, with
			// the starting delay of 0.1 and 0.04-second frames, animTime is 0.04, then 0.08, then
			// clamped to 0.1, so the third frame shows exactly the target alpha.
			float newAlpha = Mathf.Lerp(prevAlpha, currAlpha, animTime / animDelay);
			
			for(int i = 0; i < textRenderers.Length; ++i)
			{
				textRenderers[i].material.color = new Color(textRenderers[i].material.color.r,
				                                   textRenderers[i].material.color.g,
				                                   textRenderers[i].material.color.b,
				                                   newAlpha);
			}
			// animTime is clamped to animDelay, so it lands on it exactly. At that point the
			// reached target becomes the new start, and a new target and duration are drawn.
			if(Mathf.Abs((animTime) - animDelay) < epsilon)
			{
				prevAlpha = currAlpha;
				currAlpha = Random.Range(alphaRange.x, alphaRange.y);
				animDelay = Random.Range(delayRange.x, delayRange.y);
				animTime = 0.0f;
			}
			else
			{
				animTime = Mathf.Min(animTime + Time.deltaTime, animDelay);
			}
		}
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a dialog whose sprite depends on Type. Callers should set Type and Title before the object
/// is activated, because OnEnable calls Init and Init reads them then.
/// </summary>
public class MessageDialog : MonoBehaviour {

	private int DIALOG_ID = 10003;

	private string message = "credits have been added to your account";
	private string title = "50";

	public enum MessageType{OK, FALSE, NO_CREDITS};

	private MessageType dialogType;


	[SerializeField]
	private FadeEffect fadingObject;

	[SerializeField]
	private TextMesh titleMesh;

	[SerializeField]
	private SpriteRenderer renderer;

	[SerializeField]
	private Sprite dialogErrorTexture;

	[SerializeField]
	private Sprite dialogNoCreditsTexture;

	[SerializeField]
	private Sprite dialogEarningsTexture;


	private bool blurBg = true;

	public bool BlurBg
	{
		get
		{
			return blurBg;
		}
		
		set
		{
			blurBg = value;
		}
	}

	public string Message
	{
		get
		{
			 return message;
		}
		
		set
		{
			message = value;
		}
	}

	public string Title
	{
		get
		{
			return title;
		}
		
		set
		{
			title = value;
		}
	}

	public MessageType Type
	{
		get
		{
			return dialogType;
		}
		set
		{
			dialogType = value;
		}
	}

	void Awake()
	{

	}

	public void Init()
	{
		// The title text stays hidden unless the type is OK.
		titleMesh.gameObject.SetActive(false);
		
		if(dialogType == MessageType.OK)
		{
			titleMesh.gameObject.SetActive(true);
			titleMesh.text = title;

			renderer.sprite = dialogEarningsTexture;
		}
		else if( dialogType == MessageType.FALSE)
		{
			renderer.sprite = dialogErrorTexture;
		}
		else if( dialogType == MessageType.NO_CREDITS)
		{
			renderer.sprite = dialogNoCreditsTexture;
		}
	}

	void OnEnable()
	{
		// The fade background is shown only when BlurBg is set. OnDisable hides it only if the
		// fade component is enabled.
		if(blurBg) fadingObject.gameObject.SetActive(true);

		Init();
	}

	void OnDisable()
	{
		if(fadingObject.enabled)fadingObject.gameObject.SetActive(false);
	}
	
}

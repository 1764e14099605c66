/*
 * Shows its panel and closes the login screen when a screen matching its GameObject name is
 * opened; for any other screen it hides itself and reopens login.
 */
using UnityEngine;
using UnityEngine.UI;

public class Maintenance : MonoBehaviour
{
	RectTransform _rectTrans;

	// Use this for initialization
	void Awake()
	{

		_rectTrans = GetComponent<RectTransform>();

	}

	void OnEnable()
	{

		TennisEventManager.OnOpenUIScreen += OnOpenScreen;

	}

	void OnDisable()
	{

		TennisEventManager.OnOpenUIScreen -= OnOpenScreen;

	}

	void OnOpenScreen(string str)
	{

		if (name.Equals(str))
		{

			GS.Inst.ScaleObj(_rectTrans, Vector3.one);
			LoginScreen.Instance.CloseScreen();
		}
		else
		{

			GS.Inst.ScaleObj(_rectTrans, Vector3.zero);

			LoginScreen.Instance.OpenLoginScreen();

		}

	}

	// Update is called once per frame
	void Update()
	{

		// The label is refreshed each frame only while the MMR timer runs; otherwise it keeps its
		// last text.
		if (TimerController.Inst.isRunningMMR)
		{

			timer.text = TimerController.Inst.MMRTimer;
		}

	}
	[SerializeField]
	Text timer;
}

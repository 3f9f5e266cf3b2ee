/*
 * Lists joinable Photon rooms as clickable panels in a scroll view, keeping those whose names
 * contain the filter text, ignoring case. Typing in the filter only stores the text and a
 * timestamp; FixedUpdate rebuilds from the cached rooms once a second has passed since the last
 * change, while opening the menu or a failed join fetches the room list anew. Selecting a panel
 * enables the join button, and joining uses that panel's room name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JoinGameMenu : Menu
{
	public GameObject panelPrefab;
	public ScrollRect scrollRect;
	public Button joinGameButton;
	public RectTransform contentPanel;
	public InputField filterField;

	protected float lastFilterChange;
	protected string filterString = string.Empty;

	private void OnEnable()
	{
		filterString = filterField.text = string.Empty;
		RefreshView();
		lastFilterChange = 0;
	}

	GamePanel selectedPanel;
	private void SelectPanel(GamePanel gp)
	{
		if (selectedPanel)
			selectedPanel.selected = false;

		selectedPanel = gp;
		selectedPanel.selected = true;

		if (selectedPanel)
		{
			joinGameButton.interactable = true;
		}
	}
	public override void OnButtonClick(string buttonName)
	{
		if (buttonName == "JoinGame")
		{
			joinGameButton.interactable = false;
			PhotonNetwork.JoinRoom(selectedPanel.roomInfo.name);
		}
		else
		{
			base.OnButtonClick(buttonName);
		}
	}


	List<GamePanel> gamePanels = new List<GamePanel>();
	List<RoomInfo> availableGames = new List<RoomInfo>(); 

	private void FixedUpdate()
	{
		// A lastFilterChange of 0 means no rebuild is pending. It is reset before rebuilding, so
		// one burst of typing causes a single rebuild.
		if (lastFilterChange != 0 && (Time.realtimeSinceStartup - lastFilterChange > 1))
		{
			lastFilterChange = 0;
			RefreshView(refreshFromNet:false);
		}
	}

	public void RefreshView(bool refreshFromNet = true)
	{
		// Every rebuild clears the selection and disables joining until a new panel is picked.
		selectedPanel = null;
		joinGameButton.interactable = false;

		StatusPanel.ShowMessage("Refreshing Games List...", StatusMessageType.NORMAL, 1f);
		ClearPanels();
		if (refreshFromNet)
		{
			availableGames = new List<RoomInfo>(PhotonNetwork.GetRoomList());
		}
		
		float ySpacing = 0;
		float firstYPos = 0;

		for( int i = 0; i < availableGames.Count; i++ )
		{
			RoomInfo gi = availableGames[i];

			if (!gi.name.ToLower().Contains(filterString.ToLower()))
				continue;

			GameObject go = Instantiate(panelPrefab);
			GamePanel gp = go.GetComponent<GamePanel>();
			gamePanels.Add(gp);
			gp.GetComponent<Button>().onClick.AddListener(()=> { SelectPanel(gp); });
			gp.roomInfo = gi;
			go.transform.SetParent(contentPanel.transform, false);

			RectTransform rt = go.GetComponent<RectTransform>();
			ySpacing = rt.sizeDelta.y * 1.2f;
			firstYPos = rt.anchoredPosition.y;

			// Panels stack downward from the first panel's position, 1.2 panel heights apart; with
			// 50-unit panels, the third sits 120 below the first.
			int row = gamePanels.Count - 1;
			if (row == 0)
				continue;

			rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, firstYPos - ySpacing * row);
		}

		//so you can't scroll onto empty space effectively
		contentPanel.sizeDelta = Vector2.zero;
		Vector3[] panelCorners = new Vector3[4];
		contentPanel.GetLocalCorners(panelCorners);
		// The visible height is measured with sizeDelta at zero, and the content then grows by
		// whatever the panels need beyond it, plus half a spacing.
		float scrollAmount = panelCorners[1].y - panelCorners[0].y;

		// For example, 5 panels of 50 units starting at y 0 need 300; with 200 visible, the
		// content grows by 300 - 200 + 30 = 130.
		float requiredSpace = Mathf.Abs(firstYPos - ySpacing * gamePanels.Count);
		requiredSpace = requiredSpace - scrollAmount + ySpacing / 2;

		contentPanel.sizeDelta = new Vector2(0, requiredSpace);


		scrollRect.verticalNormalizedPosition = 1f;

		// Reports the total number of rooms, not the number of panels left after filtering.
		StatusPanel.ShowMessage("Total available Games found: " + availableGames.Count, StatusMessageType.NORMAL, 1f);
	}

	public void FilterChanged(string filter)
	{
		//Save the timestamp
		filterString = filter;
		lastFilterChange = Time.realtimeSinceStartup;
	}

	void ClearPanels()
	{
		while (gamePanels.Count > 0)
		{
			GamePanel g = gamePanels[0];
			gamePanels.Remove(g);
			Destroy(g.gameObject);
		}
	}

	/// <summary>
	/// Photon callback for a failed join; it refetches the room list so the panels reflect the
	/// games still open.
	/// </summary>
	private void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		Debug.Log("Can't join Room.");
		joinGameButton.interactable = true;
		StatusPanel.ShowMessage("Cannot join Game, please try again.", StatusMessageType.ERROR, 1f);
		RefreshView();
	}
}

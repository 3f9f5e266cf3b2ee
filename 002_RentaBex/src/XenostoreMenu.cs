/*
 * Store menu that lists every expansion except id 0 as a selection button. Selecting a button
 * opens the detail dialog for that expansion, and its "Unlock" button purchases the selected
 * expansion. While the menu is enabled, status panel news is off and analytics shop start and stop
 * surround the visit. Closing the dialog and each purchase result are reported to analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using TorsaNix.Foundation;
using UnityEngine.UI;

public class XenostoreMenu : Menu {
	public ExpansionSelectionButton buttonPrefab;
	public Transform buttonsHolder;

	public Button btRestorePurchases;
	public ExpansionDetailDialog detailDialog;

	private ExpansionSelectionButton selectedButton;
	private List<ExpansionSelectionButton> expansionButtons = new List<ExpansionSelectionButton>();

	protected override void Awake() {
		base.Awake();
		detailDialog.OnClose += OnDetailsClosed;
		ExpansionManager.OnPurchase += OnPurchase;

	}

    void OnEnable(){
		ExpansionManager.Initialize();

		StatusPanel.newsEnabled = false;
		
		RefreshExpansions();
		
		detailDialog.gameObject.SetActive( false );

		CoreApplication.Instance.AnalyticsManager.ShopStart();
    }

	void OnDisable() {
		StatusPanel.newsEnabled = true;
		detailDialog.Close();

		CoreApplication.Instance.AnalyticsManager.ShopStop();
	}
	
	/// <summary>
	/// Buttons are rebuilt on every enable; clearing the old ones first keeps the list from growing
	/// with duplicates.
	/// </summary>
	protected virtual void RefreshExpansions() {
		
		ClearButtons();
		
		foreach(Expansion e in ExpansionManager.AllExpansions()){
			if(e.id == 0){
				continue;
			}

			ExpansionSelectionButton button = Instantiate( buttonPrefab );
			button.transform.SetParent( buttonsHolder, false );

			button.Expansion = e;
			button.OnToggleExpansion += DidSelectExpansion;

			expansionButtons.Add( button );
		}
	}

	private void ClearButtons() {
		while(expansionButtons.Count>0){
			Destroy( expansionButtons[0].gameObject );
			expansionButtons.RemoveAt( 0 );
		}
	}

	public override void OnButtonClick( string buttonName ){
		// Relies on a button having been selected earlier, since selectedButton is read without a
		// check.
		if(buttonName == "Unlock") {
			detailDialog.gameObject.SetActive( false );
			ExpansionManager.PurchaseExpansion( selectedButton.Expansion );
		} else if(buttonName == "Restore") {
			ExpansionManager.RestoreTransactions();
		} else {
			base.OnButtonClick(buttonName);
		}
	}
	
	/// <summary>
	/// Clearing the previous button's selected flag before replacing it keeps at most one button
	/// marked as selected by this menu.
	/// </summary>
	void DidSelectExpansion(ExpansionSelectionButton b, Expansion e, bool state){
		if(selectedButton) 
			selectedButton.selected = false;
		selectedButton = b;
		detailDialog.Expansion = selectedButton.Expansion;
		detailDialog.gameObject.SetActive( true );
	}
	
	public void DidClickSelect(){
		detailDialog.Expansion = selectedButton.Expansion;
		detailDialog.gameObject.SetActive( true );
	}

	private void OnDetailsClosed(){
		Expansion expansion = selectedButton.Expansion;

		CoreApplication.Instance.AnalyticsManager.ShopItemFocusClosed(ExpansionManager.GetProduct(expansion), expansion);
	}

	/// <summary>
	/// The failed flag is inverted, so analytics receives true for a successful purchase.
	/// </summary>
	private void OnPurchase( Product product, bool failed ){
		Expansion expansion = ExpansionManager.GetExpansion( product );

		CoreApplication.Instance.AnalyticsManager.ShopItemFocusPurchased(product, expansion, !failed);
	}
}

using System.Collections.Generic;
using UnityEngine;

public class ContainerBrowserView : CardContainerView {

    public bool viewTrash = false;

    public CardContainerView previousContainerView;
    public Ability targetingAbility; //Usas te habilidad a esta habilidad si esta selecciona

    private List<Card> cardsToArrange; //Lista de las cartas restantes
    protected int selectedIndex; // Indice de la carta selecciona.
    protected CardView selectedCard; // Carta seleccionada

    public float defaultSpacing = 25f; //Separacion por defecto
    public float maxSize = 200f; // Tamaño maximo por defecto

    public event System.Action<ContainerBrowserView> OnClosed;

    protected override void Awake() {
        base.Awake();
        enabled = false;
        // Shrinks the browser to two thirds of its scene position and scale once, at start-up.
        transform.localPosition *= (2f / 3f);
        transform.localScale *= (2f / 3f);
    }

    //Trigger para dibujar denuevo las cartas una cuando nuestr vista cambia
    protected override void ContainerChangeHandler(CardContainer container, Card card, ContainerOperation op) {
        ArrangeCards();
    }
    
    //DISPONIBLE PARA BROWSEAR
    public override void ArrangeCards() {
        //Acumulamos las cartas, si hay un target  que busca la habilidad que ha sido activada lo verificamos
        cardsToArrange = new List<Card>( viewTrash? trash : cards);
        // When a targeting ability is set, cards it cannot target are dropped, so only valid
        // choices are laid out; the i-- keeps the index on the element that moved into the removed
        // slot.
        if(targetingAbility) {
            for(int i = 0; i < cardsToArrange.Count; i++) {
                if(!targetingAbility.CanTarget(cardsToArrange[i]))
                    cardsToArrange.RemoveAt(i--);
            }
        }

        //Selecionar ultima carta de las cartasToArrange.
        if(cardsToArrange.Count > 0)
            SelectedCard = cardsToArrange[cardsToArrange.Count - 1].view;

        //Arreglamos todos las cartas que hay.
        foreach(Card c in cardsToArrange) {
            c.view.Enabled = true;
            c.view.interactable = true;
            c.view.MoveToContainer(false);
        }
    }

    public override void CardViewArrived(CardView c) {
        c.Enabled = true;
        c.interactable = true;
        c.ChangeGlowLayer(13);
    }

    public void EndBrowsing() {
        if(Container == null)
            return;
        // Rebuilds the list from the full pile so cards hidden by targeting also get their glow
        // layer reset to 8.
        cardsToArrange = new List<Card>( viewTrash? trash : cards);
        foreach(Card c in cardsToArrange)
            c.view.ChangeGlowLayer(8);
        //Cierra el panel que no es util.
        if(previousContainerView)
            previousContainerView.Container = container;
        Container = null;
        previousContainerView = null;
        if(OnClosed != null)
            OnClosed(this);
    }

    //Son las posiciones iniciales donde se van a poner las cartas en las lista
    protected override Vector3 PointForSlot(int slot, bool inTrash = false) {
        var list = inTrash ? trash : cards;
        var card = list[slot];
        // Cards filtered out by the targeting ability keep their current position instead of
        // taking a slot in the row.
        if(!cardsToArrange.Contains(card))
            return card.view.transform.localPosition;
        slot = cardsToArrange.IndexOf(card);

        // Spacing shrinks so the row fits in maxSize but never exceeds defaultSpacing; e.g.
        // maxSize 200 with 4 cards gives 50, capped to 25, and with 10 cards gives 20.
        int count = cardsToArrange.Count;
        float defaultSpacing = this.defaultSpacing;
        float size = maxSize / count;
        if(size > defaultSpacing)
            size = defaultSpacing;

        float pos = 0;
        int one = 1;
        // Centres the row on x = 0: with 4 cards at size 25, start is 12.5 - 25*2 = -37.5, giving
        // -37.5, -12.5, 12.5, 37.5; with 3 cards start is -25, giving -25, 0, 25.
        if(count % 2 == 0) {
            pos = size / 2;
            one = 0;
        }
        int middle = Mathf.CeilToInt(count/2f);
        float start = pos - size * (middle - one);

        Vector3 p = new Vector3(start + size * slot, 0, 0);

        // Raises the selected card above the rest and stacks the others so cards nearer the
        // selection sit higher, keeping overlaps readable; e.g. 5 cards with index 2 selected
        // gives y of 0, 0.05, 0.5, 0.05, 0.
        if(slot == selectedIndex)
            p.y = (float)count * 0.05f * 2f;
        else if(slot < selectedIndex)
            p.y = (float)slot * 0.05f;
        else
            p.y = (float)(count - 1 - slot) * 0.05f;

        return p;

    }

    public override CardContainer Container {
        get { return base.Container; }
        set {
            // Taking a container detaches it from its own view first, so the two views never
            // arrange the same cards; EndBrowsing hands it back through previousContainerView.
            if(value) {
                previousContainerView = value.view; 
                previousContainerView.Container = null;
                enabled = true;
            } else
                enabled = false;
            base.Container = value;
        }
    }

    //Cleanup al desabilitar
    void OnDisable() {
        viewTrash = false;
        selectedCard = null;
        targetingAbility = null;
    }
    //Seleccionar una carta
    public CardView SelectedCard {
        get { return selectedCard; }
        set {
            if(cardsToArrange == null)
                return;

            // A null view or a card outside the browsed set clears the selection instead of
            // keeping a stale one.
            if(!value || !cardsToArrange.Contains(value.Card)) {
                selectedCard = null;
                return;
            }
            selectedCard = value;
            selectedIndex = cardsToArrange.IndexOf(value.Card);
        }
    }
    //Mover la seleccon a una nueva carta.
    public void MoveSelection(CardView cardView) {
        if(!cardView)
            return;
        // MoveSelection only shifts the raised slot; selectedCard stays set only when the same
        // view is picked again.
        if(!cardsToArrange.Contains(cardView.Card))
            return;
        selectedIndex = cardsToArrange.IndexOf(cardView.Card);
        if(cardView != selectedCard)
            selectedCard = null;
        foreach(Card c in cardsToArrange) {
            c.view.transform.localPosition = PointForCard(c);
        }
    }

    protected override void SetupDeckModel() {
    }

}

/*
 * Controls the panels of a World Cup play event: a points overview of wins, losses and ticket
 * cost, plus button, message and success panels. DisableAllContainers hides all four.
 * ShowPointsOverview fills the overview, shows it and starts its tweens. HidePointsOverView runs
 * the same container's tweens with both flags false. Both pass on the float that
 * UtilidadesNGUI.PlayAllTweens returns.
 */
using UnityEngine;

public class WorldCupPlayEventViewController : MonoBehaviour
{
    public PointsOverview PointsOverviewContainer;
    public UIContenedorBotonesReto ButtonsContainer;
    public UIContenedorMensajesReto MessagesContainer;
    public UIMensajesExitoReto SucessContainer;
    
    [System.Serializable]
    public class PointsOverview
    {
        public UILabel lblTotalWins;
        public UISprite arrowSeparatorWins;
        public UILabel lblQualityWins;
        public UISprite sprQualityWins;
        public GameObject separatorView;
        public UILabel lblTotalLoses;
        public UISprite arrowSeparatorLoses;
        public UILabel lblQualityLoses;
        public UISprite sprQualityLoses;
        public GameObject Container;
        public GameObject btnContinue;
        public UILabel lblTicketCost;
        public GameObject btnCancel;
    }
    
    public void DisableAllContainers()
    {
        PointsOverviewContainer.Container.SetActive(false);
        ButtonsContainer.gameObject.SetActive(false);
        MessagesContainer.gameObject.SetActive(false);
        SucessContainer.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Each row shows only for a count above zero, and the separator only when both rows show.
    /// Example: 3 wins and 0 losses shows the wins row alone, labelled "3 " plus the upper-cased
    /// text for worldcup_exitos.
    /// </summary>
    public float ShowPointsOverview(int ticketCost, int matcheswin, int matcheslost, int pointswin, int pointslost)
    {
        {
            PointsOverview pointsOverview = PointsOverviewContainer;
            
            bool pointsForWinning = matcheswin > 0;

            GameObject[] objectsForWinning = new GameObject[] {
				pointsOverview.lblTotalWins.gameObject,
				pointsOverview.arrowSeparatorWins.gameObject,
				pointsOverview.lblQualityWins.gameObject,
				pointsOverview.sprQualityWins.gameObject,
			};
            
            for (int i = 0; i < objectsForWinning.Length; i++)
            {
                objectsForWinning[i].SetActive(pointsForWinning);
            }

            if (pointsForWinning == true)
            {
                pointsOverview.lblTotalWins.text = matcheswin.ToString() + " " + I18N.GetString("worldcup_exitos").ToUpper() ;
                pointsOverview.lblQualityWins.text = pointswin.ToString();
            }
            
            bool pointsForLosing = matcheslost > 0;
            GameObject[] objectsForLosing = new GameObject[] {
                pointsOverview.lblTotalLoses.gameObject,
                pointsOverview.arrowSeparatorLoses.gameObject,
                pointsOverview.lblQualityLoses.gameObject,
                pointsOverview.sprQualityLoses.gameObject,
            };
            
            for (int i = 0; i < objectsForLosing.Length; i++)
            {
                objectsForLosing[i].SetActive(pointsForLosing);
            }
            
            if (pointsForLosing == true)
            {
                pointsOverview.lblTotalLoses.text = matcheslost.ToString() + " " + I18N.GetString("worldcup_fallos").ToUpper() ;
                pointsOverview.lblQualityLoses.text = pointslost.ToString();
            }
            
            // The separator only divides two visible rows.
            PointsOverviewContainer.separatorView.SetActive(pointsForWinning && pointsForLosing);
            PointsOverviewContainer.lblTicketCost.text = ticketCost.ToString();
            PointsOverviewContainer.Container.SetActive(true);
        }
		
        // reset the tables here - they can change when you hide the messages.
        UITable table = PointsOverviewContainer.Container.GetComponentInChildren<UITable>();

        if (table != null)
        {
            // Rows were just shown or hidden, so the table is asked to lay out again.
            table.repositionNow = true;
        }

        // Animates the overview
        return UtilidadesNGUI.PlayAllTweens(PointsOverviewContainer.Container, true, true);
    }
    
    public float HidePointsOverView()
    {
        // Runs the overview's tweens with both flags false and returns PlayAllTweens' value.
        return UtilidadesNGUI.PlayAllTweens(PointsOverviewContainer.Container, false, false);
    }
}

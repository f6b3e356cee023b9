/*
 * Keeps a label showing the user's power. On enable it draws the current value when a user exists,
 * then listens for power updates and user initialisation until disabled.
 */
using UnityEngine;

/// <summary>
/// Handle the power display
/// </summary>
public class UIPowerDisplay : MonoBehaviour
{
    public UILabel powerAmountLabel;

    public void OnEnable()
    {
        if(Game.Instance.User != null)
        {
            OnPowerAmountUpdate();
        }
        // Unsubscribing with a new Action in OnDisable works because delegates with the same
        // target and method compare equal.
        Response.UpdatePower +=  new System.Action(OnPowerAmountUpdate);
        GameManager.InitUser += new System.Action<User>(OnInitUser);
    }
    
    public void OnDisable()
    {
        Response.UpdatePower -=  new System.Action(OnPowerAmountUpdate);
        GameManager.InitUser -= new System.Action<User>(OnInitUser);
    }

    private void OnPowerAmountUpdate()
    {
        powerAmountLabel.text = Utils.FormatNumber(Game.Instance.User.Power);
    }

    private void OnInitUser(User user)
    {
        powerAmountLabel.text = Utils.FormatNumber(user.Power);
    }
}

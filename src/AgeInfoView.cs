using System;
using VelviNia.AgeInfo;

/// <summary>
/// Asks the player's year of birth for the age gate. Parameters: [0] the age-info data provider.
/// Closes with the chosen year (an int); the age manager checks it.
/// </summary>
public class AgeInfoView : UIView
{
    public UILabel yearLabel;

    private AgeInfoManager.IDataProvider provider;
    private int year;

    protected override void ViewLoad(object[] parameters)
    {
        provider = (parameters != null && parameters.Length > 0) ? parameters[0] as AgeInfoManager.IDataProvider : null;
        // Starts at a year nobody is asked to change by much: 20 years ago.
        year = DateTime.UtcNow.Year - 20;
        yearLabel.text = year.ToString();
    }

    void YearUpClicked(UIEvent e)
    {
        if (year < DateTime.UtcNow.Year)
        {
            year++;
            yearLabel.text = year.ToString();
        }
    }

    void YearDownClicked(UIEvent e)
    {
        if (year > DateTime.UtcNow.Year - 120)
        {
            year--;
            yearLabel.text = year.ToString();
        }
    }

    void ContinueClicked(UIEvent e)
    {
        if (provider != null)
        {
            provider.LogAgeInfo(year);
        }
        Close(year);
    }
}

/*
 * Shows an in-game message on the label, and _Process hides and clears it after about three
 * seconds of summed frame deltas.
 */
using Godot;

public partial class InGameAlertLabel : Label
{
    private float timer = 0;
    private bool isTimerRunning = false;

    public override void _Ready()
    {
        Hide();
    }

    public override void _Process(double delta)
    {
        if (isTimerRunning)
        {
            timer += (float)delta;
            if (timer >= 3)
            {
                OnAlertTimeout();
            }
        }
    }

    public void DisplayAlert(string message)
    {
        Text = message;
        Show();
        // A repeat call restarts the countdown rather than continuing the old one.
        timer = 0;
        isTimerRunning = true;
    }

    private void OnAlertTimeout()
    {
        Hide();
        Text = "";
        isTimerRunning = false;
    }
}

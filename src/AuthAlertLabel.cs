/*
 * Shows a message on the label, then hides it and clears its text once about three seconds of
 * frame time have passed.
 */
using Godot;

public partial class AuthAlertLabel : Label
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
        // Resetting the timer means a new alert always gets a full three seconds.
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

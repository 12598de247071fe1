/*
 * Shows scores and a countdown, taking Count, LeftScore and RightScore calls by name through
 * SendMessage, and toggles pause from a button.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UIScript : MonoBehaviour
{
    public int Left;
    public int Right;
    private Label LeftCounter;
    private Label RightCounter;
    private Label Counter;

    // Start is called before the first frame update
    void Start()
    {
        VisualElement mRoot = GetComponent<UIDocument>().rootVisualElement;
        LeftCounter = mRoot.Q<Label>("LeftScore");
        RightCounter = mRoot.Q<Label>("RightScore");
        mRoot.Q<Button>("Pause").clicked+=Pause;
        Counter = mRoot.Q<Label>("Count");
    }

    void Pause()
    {
        // Flips timeScale between 1 and 0, assuming it is one of those two.
        Time.timeScale=1-Time.timeScale;
    }

    void Count(int i)
    {
        // Skips the update while the label has not yet been looked up.
        if(Counter is null)
        {
            return;
        }
        // 4 hides the countdown; any other value is shown as text.
        if(i==4)
        {
            Counter.style.display=DisplayStyle.None;
            return;
        }
        Counter.style.display=DisplayStyle.Flex;
        Counter.text=i.ToString();
    }

    void LeftScore()
    {
        Left++;
        LeftCounter.text = Left.ToString();
    }

    void RightScore()
    {
        Right++;
        RightCounter.text = Right.ToString();
    }
}

/*
 * Drives one story option button. It stays hidden until the story sequence first enters the
 * OPTIONS state, then shows itself and lets a click advance the sequence with its option index.
 * When the sequence leaves OPTIONS, the button is disabled and the object is hidden one second
 * later. A separate tutorial setup only marks the option as Selected when it is clicked.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class StoryOptionItem : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Text optionText;

    private int optionIndex;
    private StorySequence storySequence;
    private StoryComment storyComment;
    private bool selected;

    public void Setup(StorySequence ss, StoryComment sc, int option)
    {
        this.gameObject.SetActive(false);
        this.optionIndex = option;
        this.storySequence = ss;
        this.storyComment = sc;
        this.optionText.text = sc.LocalizedComment;
        // Take(1) means only the first entry into OPTIONS shows the option; later OPTIONS steps do
        // not show it again.
        ss.Step
          .Where(step => step.State == StorySequenceState.OPTIONS)
          .Take(1)
          .Subscribe(_ =>
          {
              this.gameObject.SetActive(true);
              this.bindContinue();
          })
          .AddTo(this);
    }

    private void bindContinue()
    {
        // Emits on every step outside OPTIONS and is subscribed twice below, once to end the click
        // stream and once to hide the button.
        var do_hide = storySequence.Step.Where(s => s.State != StorySequenceState.OPTIONS)
          .Select(_ => false);

        // A click only counts while the state is OPTIONS; the first accepted click advances the
        // sequence, and no clicks count once the sequence leaves OPTIONS.
        this.button.OnClickAsObservable()
          .Where(_ => storySequence.Step.Value.State == StorySequenceState.OPTIONS)
          .Take(1)
          .TakeUntil(do_hide)
          .Subscribe(_ =>
          {
              storySequence.NextState(this.optionIndex);
          })
          .AddTo(this);
        do_hide.Take(1)
          .Do(_ => { button.interactable = false; })
          .Delay(TimeSpan.FromSeconds(1))
          .TakeUntilDestroy(this)
          .Subscribe(_ => { gameObject.SetActive(false); })
          .AddTo(this);
    }

    public bool Selected
    {
        get { return selected; }
        private set { selected = value; }
    }

    public void SetupTutorialOption(string o)
    {
        this.optionText.text = o;
        // Unlike Setup, this checks no sequence state, and every click sets Selected, which never
        // goes back to false.
        this.button.OnClickAsObservable()
          .Subscribe(_ =>
          {
              this.Selected = true;
          })
          .AddTo(this);
    }
}

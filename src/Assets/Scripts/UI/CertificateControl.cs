/*
 * Shows the end-of-game certificate. Awake replaces the mount's children with one female and one
 * male avatar, and SetContent shows the one matching the gender, idle and facing front-right, then
 * fills every stat label from a Content value. Numbers are written as plain integers and the flags
 * as fixed words.
 */
using UnityEngine;
using System;
using Utils;
using UnityEngine.UI;

public class CertificateControl : BaseView
{
    [SerializeField]
    private AvatarControl _avatarFemalePrefab;
    [SerializeField]
    private AvatarControl _avatarMalePrefab;
    [SerializeField]
    private Transform _avatarMount;
    [SerializeField]
    private Text _textPlaytime;
    [SerializeField]
    private Text _textImpactPoints;
    [SerializeField]
    private Text _textDate;
    [SerializeField]
    private Text _textIssue;
    [SerializeField]
    private Text _textAgendaOutcome;
    [SerializeField]
    private Text _textBillsSignedCorrectly;
    [SerializeField]
    private Text _textBillsSignedIncorrectly;
    [SerializeField]
    private Text _textLinesVetoed;
    [SerializeField]
    private Text _textLawsDelegatedCorrectly;
    [SerializeField]
    private Text _textLawsDelegatedIncorrectly;
    [SerializeField]
    private Text _textDiplomaticMissionsCorrect;
    [SerializeField]
    private Text _textDiplomaticMissionsIncorrect;
    [SerializeField]
    private Text _textMilitaryActionsCorrect;
    [SerializeField]
    private Text _textMilitaryActionsIncorrect;
    [SerializeField]
    private Text _textWarOutcome;
    [SerializeField]
    private Text _textDifficulty;
    private AvatarControl _avatarFemale;
    private AvatarControl _avatarMale;
    
    /// <summary>
    /// Stats passed to SetContent; each field fills one label, and gender and avatar pick the
    /// avatar shown.
    /// </summary>
    public struct Content
    {
        public GenderType gender;
        public GameDifficultyType difficulty;
        public AvatarType avatar;
        public TimeSpan playtime;
        public int impactPoints;
        public DateTime date;
        public IssueType issue;
        public bool achievedAgenda;
        public int billsSignedCorrectly;
        public int billsSignedIncorrectly;
        public int linesVetoed;
        public int lawsDelegatedCorrectly;
        public int lawsDelegatedIncorrectly;
        public int diplomaticMissionsCorrect;
        public int diplomaticMissionsIncorrect;
        public int militaryActionsCorrect;
        public int militaryActionsIncorrect;
        public bool warResolved;
    }

    private void Awake()
    {
        // Find and destroy avatar prefab
        foreach (Transform t in _avatarMount)
        {
            DestroyImmediate(t.gameObject);
        }
        
        _avatarFemale = Util.Mount<AvatarControl>(_avatarFemalePrefab, _avatarMount);
        _avatarMale = Util.Mount<AvatarControl>(_avatarMalePrefab, _avatarMount);
    }
    
    public void SetContent(Content content)
    {
        // Any gender other than Female shows the male avatar.
        if (content.gender == GenderType.Female)
        {
            _avatarMale.gameObject.SetActive(false);
            _avatarFemale.gameObject.SetActive(true);
            _avatarFemale.SetAvatar(content.avatar);
            _avatarFemale.SetMovement(AvatarControl.Movement.IdleActive);
            _avatarFemale.SetFacing(AvatarControl.Facing.FrontRight);
        }
        else
        {
             _avatarFemale.gameObject.SetActive(false);
            _avatarMale.gameObject.SetActive(true);
            _avatarMale.SetAvatar(content.avatar);
            _avatarMale.SetMovement(AvatarControl.Movement.IdleActive);
            _avatarMale.SetFacing(AvatarControl.Facing.FrontRight);
        }
        
        // Over 59 total minutes the Hours and Minutes components are shown, so 95 minutes reads
        // "1H 35M"; 45 minutes reads "45 Minutes".
        if (content.playtime.TotalMinutes > 59)
        {
            _textPlaytime.text = content.playtime.Hours + "H " + content.playtime.Minutes + "M";
        }
        else
        {
            _textPlaytime.text = content.playtime.Minutes + " Minutes";
        }

        _textDifficulty.text = content.difficulty.ToString();
        _textImpactPoints.text = content.impactPoints.ToString();
        // Twelve-hour time with the AM/PM designator attached directly after the minutes.
        _textDate.text = content.date.ToString("MM/dd/yyy hh:mmtt");
        // The issue's display name is looked up and upper-cased.
        _textIssue.text = ContentManager.instance.GetIssue(content.issue).name.ToUpper();
        _textAgendaOutcome.text = content.achievedAgenda ? "ACHIEVED" : "NOT ACHIEVED";
        _textBillsSignedCorrectly.text = content.billsSignedCorrectly.ToString();
        _textBillsSignedIncorrectly.text = content.billsSignedIncorrectly.ToString();
        _textLinesVetoed.text = content.linesVetoed.ToString();
        _textLawsDelegatedCorrectly.text = content.lawsDelegatedCorrectly.ToString();
        _textLawsDelegatedIncorrectly.text = content.lawsDelegatedIncorrectly.ToString();
        _textDiplomaticMissionsCorrect.text = content.diplomaticMissionsCorrect.ToString();
        _textDiplomaticMissionsIncorrect.text = content.diplomaticMissionsIncorrect.ToString();
        _textMilitaryActionsCorrect.text = content.militaryActionsCorrect.ToString();
        _textMilitaryActionsIncorrect.text = content.militaryActionsIncorrect.ToString();
        _textWarOutcome.text = content.warResolved ? "Resolved" : "Ongoing";
    }
}

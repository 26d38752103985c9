/*
 * Shows the grade of a mix result: a positive grade shows grade + 1 in the label (grade 2 shows 3)
 * and the stars, while 0 or less hides the grade info.
 */
using Core;
using UnityEngine;

public class MonsterMixResultWidget : MonoBehaviour
{
	public GameObject GradeInfo;
	public GameObject GradeStars;
	public UILabel LabelGrade;

	public void Invalidate(int grade)
	{
        if (grade > 0)
		{
			GradeInfo.SetActive(true);
			LabelGrade.text = string.Format(Localizer.LT("code.monstermixresultwidget.cs.1"), (grade + 1));
			MonsterDescTool.SetGrade(grade, GradeStars);
		}
		else
		{
			GradeInfo.SetActive(false);
		}
	}
}

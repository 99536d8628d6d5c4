/*
 * Pairs a card with one field ID so cards can be sorted by that field's text. Each comparison
 * reads the field from both cards using this side's field ID, and a missing field becomes an empty
 * string.
 */
using System;

public class CompareWSCard : IComparable
{
    private MiriVio.WSCard m_Card;
    private MiriVio.WCFieldID m_FieldID;

    public MiriVio.WSCard GetCard()
    {
        return m_Card;
    }

    public CompareWSCard(MiriVio.WSCard card, MiriVio.WCFieldID fieldID)
    {
        m_Card = card;
        m_FieldID = fieldID;
    }

    #region IComparable 成员

    public int CompareTo(object obj)
    {
        CompareWSCard temp = obj as CompareWSCard;
        if (temp != null)
        {
            string s1;

            if (m_Card.GetField(m_FieldID) != null)
            {
                s1 = m_Card.GetField(m_FieldID).ToString();
            }
            else
            {
                s1 = "";
            }

            string s2;

            if (temp.m_Card.GetField(m_FieldID) != null)
            {
                s2 = temp.m_Card.GetField(m_FieldID).ToString();
            }
            else
            {
                s2 = "";
            }

            // Empty sorts first, so a card missing the field comes before one whose field reads
            // Smith.
            return s1.CompareTo(s2);
        }

        throw new System.ArgumentException("Object is not a CompareWSCard");
    }

    #endregion
}

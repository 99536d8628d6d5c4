/*
 * Groups the position, department, company and company-phonetic fields of a set under one object,
 * and stores each through the inherited field accessors. The company phonetic is not stored as
 * plain text: SetCompanyPhonetic builds a field that copies the side, rectangle and sequence
 * number of the existing company field, so the reading stays tied to the company entry. ToString
 * and ToText turn the group into display text. Only the field list goes through custom
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MiriVio
{
	[Serializable()]
	public class WSOrgianGroup : WSGroup, ISerializable
	{
		////////////////////////////////////////////////////////////////////////////////
		// シリアライズ・デシリアライズ　を行うための実装
		////////////////////////////////////////////////////////////////////////////////
		// シリアライズ情報を取得する
		public void GetObjectData(SerializationInfo info, StreamingContext sc)
		{
			// The key written here must match the one read in the deserialization constructor, or
			// loading fails.
			info.AddValue("WSOrgianGroup.m_rField", m_rField);
		}
		////////////////////////////////////////////////////////////////////////////////
		// デシリアライズ時に使われるコンストラクタ
		////////////////////////////////////////////////////////////////////////////////
		public WSOrgianGroup(SerializationInfo info, StreamingContext ctxt)
		{
			// Only the field list is restored here, so any other state comes back with its default
			// value.
			m_rField = (List<WSField>)info.GetValue("WSOrgianGroup.m_rField", typeof(List<WSField>));
		}

		////////////////////////////////////////////////////////////////////////////////
		public WSOrgianGroup()
		{
		}

		////////////////////////////////////////////////////////////////////////////////
		// Equals
		//	テキスト情報を参照し比較する。
		////////////////////////////////////////////////////////////////////////////////
		public override Boolean Equals(Object obj)
		{
			WSOrgianGroup cSrc = obj as WSOrgianGroup;
			// A null argument or any other type never compares equal.
			if (cSrc == null)
			{
				return false;
			}
			// Equality looks only at these four categories, compared through the indexer with ==,
			// so any other fields in the list are ignored.
			if (this[WCFieldCateID.Position] == cSrc[WCFieldCateID.Position]
				&& this[WCFieldCateID.Department] == cSrc[WCFieldCateID.Department]
				&& this[WCFieldCateID.Company] == cSrc[WCFieldCateID.Company]
				&& this[WCFieldCateID.Pronu_Company] == cSrc[WCFieldCateID.Pronu_Company]
				)
			{
				return true;
			}
			return false;
		}

		////////////////////////////////////////////////////////////////////////////////
		#region GetSetx for Company
		////////////////////////////////////////////////////////////////////////////////
		// 要求：会社を読み出す。。。このシーケンスでは一つ返せばいいので、あとは命令しない
		public String Company
		{
			get
			{
				return GetFieldString(WCFieldCateID.Company);
			}
			set
			{
				SetFieldString(WCFieldCateID.Company, value);
			}
		}
		////////////////////////////////////////////////////////////////////////////////
		public String Department
		{
			get
			{
				return GetFieldString(WCFieldCateID.Department);
			}
			set
			{
				SetFieldString(WCFieldCateID.Department, value);
			}
		}
		////////////////////////////////////////////////////////////////////////////////
		public String Position
		{
			get
			{
				return GetFieldString(WCFieldCateID.Position);
			}
			set
			{
				SetFieldString(WCFieldCateID.Position, value);
			}
		}
		////////////////////////////////////////////////////////////////////////////////
		public void SetCompanyPhonetic(String strPhonetic)
		{
			// Null or empty input clears the phonetic by storing an empty string instead of
			// building a linked field.
			if (string.IsNullOrEmpty(strPhonetic))
			{
				this.SetFieldString(WCFieldCateID.Pronu_Company, "");
				return;
			}

			// When a company field exists, the phonetic field takes that field's side, rectangle
			// and sequence number, so both are tied to the same entry.
			WSField fieldCompany = GetField(WCFieldCateID.Company);
			if (fieldCompany != null)
			{
				WSBinField bin = new WSBinField();
				bin.Side = fieldCompany.Side;
				// The rectangle is copied only when the company field has binary info; otherwise
				// the new bin field keeps its default rectangle.
				if (fieldCompany.GetBinInfo() != null)
				{
					bin.Rectangle = fieldCompany.GetBinInfo().Rectangle;
				}

				WSField field = new WSField(WCFieldCateID.Pronu_Company, fieldCompany.GetSeq(), strPhonetic);
				field.SetBinData(bin);
				this.SetField(WCFieldCateID.Pronu_Company, ref field);
			}
			else
			{
				WSBinField bin = new WSBinField();
				// With no company field to link to, the phonetic is marked CS_NOLINK and given
				// sequence 0.
				bin.Side = CARDSIDE.CS_NOLINK;

				WSField field = new WSField(WCFieldCateID.Pronu_Company, 0, strPhonetic);
				field.SetBinData(bin);
				this.SetField(WCFieldCateID.Pronu_Company, ref field);
			}
		}
		////////////////////////////////////////////////////////////////////////////////
		public String CompanyPhonetic
		{
			get
			{
				return GetFieldString(WCFieldCateID.Pronu_Company);
			}
			set
			{
				// Setting goes through SetCompanyPhonetic, so an empty value clears the field
				// instead of storing a linked field.
				SetCompanyPhonetic(value);
			}
		}
		#endregion

		#region 代表表記を設定する
		////////////////////////////////////////////////////////////////////////////////
		// 代表表記を設定する
		////////////////////////////////////////////////////////////////////////////////
		public override String ToString()
		{
			// Returns the first non-empty value in the order company, department, position, or an
			// empty string if all three are empty.
			if (Company.Length != 0)
			{
				return Company;
			}
			else if (Department.Length != 0)
			{
				return Department;
			}
			else if (Position.Length != 0)
			{
				return Position;
			}
			else
			{
				return "";
			}
		}
		#endregion
		////////////////////////////////////////////////////////////////////////////////
		// ToText
		//	viewable name 付きの文字列にして返す。
		////////////////////////////////////////////////////////////////////////////////
		public override String ToText()
		{
			String strText = "";

			// With an empty field list the result is an empty string, even if other state is set.
			if (m_rField.Count > 0)
			{
				// The sequence number of the first field is used to look up all three labels, so
				// each label is taken from that same sequence.
				int nSeqNo = m_rField[0].GetSeq();

				// Parts are added in the order position, department, company; for example, a
				// position "Manager" and company "X" give "<position label>: Manager <company
				// label>: X".
				if (Position.Length != 0)
				{
					strText += XGlobalStorage.GetGlobalX().DisplayCard.FieldName(WSField.GetFieldID(WCFieldCateID.Position, nSeqNo), true);
					strText += ": " + Position + " ";
				}

				if (Department.Length != 0)
				{
					strText += XGlobalStorage.GetGlobalX().DisplayCard.FieldName(WSField.GetFieldID(WCFieldCateID.Department, nSeqNo), true);
					strText += ": " + Department + " ";
				}

				if (Company.Length != 0)
				{
					strText += XGlobalStorage.GetGlobalX().DisplayCard.FieldName(WSField.GetFieldID(WCFieldCateID.Company, nSeqNo), true);
					strText += ": " + Company;
				}

			}
			return strText;
		}
	}
}

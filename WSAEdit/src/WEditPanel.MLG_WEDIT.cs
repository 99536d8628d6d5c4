/*
 * Looks up display strings by key, using the display card's category name when the key maps to a
 * field category and the base lookup otherwise.
 */
using System;

using MiriVio;
using WSBSystem;
using WSBGlobal;
using WSABaseUI;
using WSBUtility;

namespace WSAEdit
{
  public  partial class WEditPanel
    {
      public class MLG_WEDIT : MLG_BASEUI
      {

          public System.String this[string sKey]
          {
              get
              {
                  WCFieldCateID wcfc;
                  string sToken;
                  // A null token means the key has no field mapping, so the base string is used.
                  sToken = GetWCfieldName_ByResourceName(sKey);
                  if (sToken == null)
                      return (base[sKey]);
                  Enum.TryParse<WCFieldCateID>(sToken, out wcfc);
                  // Only a category other than NULL takes the card's name.
                  if (wcfc != WCFieldCateID.NULL)
                      return GetSystem().GetDisplayCard().CateName(wcfc);
                  else
                      return (base[sKey]);
              }
          }
      }
    }
}

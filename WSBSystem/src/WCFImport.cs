/*
 * Imports cards from a WCF file into the current project's database on a BackgroundWorker thread,
 * reporting progress through the importWcfDelegate callback. begin starts the worker, and the
 * DoWork handler runs three phases in order. First it reads the file's info table, checks the key
 * and loads user-defined field definitions. Then, if the sync setting keeps categories, it maps
 * each WCF category to a local category, creating local ones where needed. Last, it adds every
 * record as a card inside a database transaction. The completion handler ends that transaction and
 * refreshes the UI, so m_iDBid must still hold the positive open handle when the worker finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using MiriVio;
using WSBGlobal;
using WSBUtility;
using WCSQLDB;

namespace WSBSystem
{
	public class WCFImport
	{
		/// <summary>
		/// Shorthand for the WSSystem singleton, used interchangeably with direct
		/// WSSystem.GetSystem() calls below.
		/// </summary>
		WSSystem GetSystem()
		{
			return WSSystem.GetSystem();
		}
		/// <summary>
		/// Created anew on each begin call; cancel and the DoWork handler both reach the running
		/// worker through this field.
		/// </summary>
		private BackgroundWorker m_ImportBackWorker = null;
		private string m_szFileName = "";
		/// <summary>
		/// Called on the worker's progress events with a percentage (-1 on failure, 0 to 100
		/// otherwise) and a flag that is true only when the file needs a different key.
		/// </summary>
		public importWcfDelegate ImportWcfDelegate = null;
		/// <summary>
		/// Set while reading the category table to the id of the category named "Root". The
		/// ancestor walks stop at this id, and it decides which categories count as top level.
		/// </summary>
		private long m_ixRootID = 0;
		private long m_ixUnfiledID = 0;
		private long m_ixRecyclingID = 0;
		/// <summary>
		/// Key compared with the one stored in the file; begin only replaces it when a non-empty
		/// key is passed, so a retry without a key keeps the previous one.
		/// </summary>
		private string m_szKey = "";
		/// <summary>
		/// Handle returned by OpenWCF; a value above zero means the file opened, and the completion
		/// handler reads it to decide whether to end the transaction and refresh.
		/// </summary>
		private int m_iDBid = 0;
        /// <summary>
        /// Incremented once per card the database accepted and reported to the analytics tracker
        /// when the worker completes.
        /// </summary>
        private int successCount = 0;

        public WCFImport(string szFileName)
		{
			m_szFileName = szFileName;
		}

		/// <summary>
		/// Does nothing when the system singleton is null, and then no callback is ever raised;
		/// otherwise it starts the import asynchronously and returns at once.
		/// </summary>
		public void begin(string szKey = null)
        {
            if (!string.IsNullOrEmpty(szKey))
				m_szKey = szKey;
			 
            if (WSSystem.GetSystem() != null)
			{
				m_ImportBackWorker = new BackgroundWorker();
				m_ImportBackWorker.DoWork += new DoWorkEventHandler(m_ImportBackWorker_DoWork);
				m_ImportBackWorker.ProgressChanged += new ProgressChangedEventHandler(m_ImportBackWorker_ProgressChanged);
				m_ImportBackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_ImportBackWorker_RunWorkerCompleted);
				m_ImportBackWorker.WorkerReportsProgress = true;
				m_ImportBackWorker.WorkerSupportsCancellation = true;
				m_ImportBackWorker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Only requests cancellation; DoWork polls CancellationPending between categories and
		/// records, closes the file and returns.
		/// </summary>
		public void cancel()
		{
			m_ImportBackWorker.CancelAsync();
		}

		/// <summary>
		/// Raised after DoWork returns, whether it finished, was cancelled or stopped early on a
		/// key mismatch.
		/// </summary>
		private void m_ImportBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// An import that stopped on an error ends as a failed one.
			if (e.Error != null && ImportWcfDelegate != null)
				ImportWcfDelegate(-1, false);
			// Ends the transaction DoWork began before the record loop, then asks listeners to
			// recount categories and reload the list view.
			if (m_iDBid > 0)
			{
				Guid dbid = WSSystem.GetSystem().GetCurrProject().DBID;
				WSSystem.GetSystem().GetDB().EndTransaction(dbid);
				WSSystem.GetSystem().GetEvent().NotifyUpdateAllCategoryNumber(sender, e);
				WSSystem.GetSystem().GetEvent().NotifyListViewReloadData(null);
                GetSystem().GetMatomoAnalytics().TrackImportCount(MatomoAnalytics.PWCR_Import_OP.WcfImport, successCount);
            }
        }

		/// <summary>
		/// BackgroundWorker raises this on the context that called RunWorkerAsync, so the delegate
		/// can touch UI state; UserState always carries the bool passed with ReportProgress.
		/// </summary>
		private void m_ImportBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (ImportWcfDelegate != null)
			{
				// A negative percentage is logged here in addition to whatever DoWork logged, then
				// still forwarded to the delegate.
				if (e.ProgressPercentage < 0)
				{
					WSSystem.GetSystem().WriteLog("WCFImport", LOG_LEVEL.ERROR, "import failed.");
				}
				ImportWcfDelegate(e.ProgressPercentage, (bool)e.UserState);
			}
		}

		/// <summary>
		/// Follows parent ids upward and returns the ancestor whose parent is the Root category.
		/// With Root 1, A (2, parent 1) and B (3, parent 2), asking for 3 steps to 2 and returns A.
		/// It returns null when an id on the chain is not in the list.
		/// </summary>
		private WMCategory FindRootCategory(List<WMCategory> vCategory, long CategoryID)
		{
			foreach (WMCategory aCat in vCategory)
			{
				if (aCat.CategoryID == CategoryID)
				{
                    if (aCat.ixParentID != m_ixRootID)
                    {
						return FindRootCategory(vCategory, aCat.ixParentID);
					}
					return aCat;
				}
			}
			return null;
		}

        /// <summary>
        /// Linear search of the WCF categories by id; null when absent, which is how the ancestor
        /// walk in DoWork ends.
        /// </summary>
        private WMCategory FindParentCategory(List<WMCategory> vCategory, long pCategoryID)
        {
            foreach (WMCategory aCat in vCategory)
            {
                if (aCat.CategoryID == pCategoryID)
                {
                    return aCat;
                }
            }
            return null;
        }

		/// <summary>
		/// Looks up an already mapped WCF category by its WCF id. DoWork also uses it to test
		/// whether a category was mapped yet, not only to find parents.
		/// </summary>
		private WCV6CategoryMap FindParentCategoryMap(List<WCV6CategoryMap> vCategoryMap, long pCategoryID)
        {
            foreach (WCV6CategoryMap aCat in vCategoryMap)
            {
                if (aCat.V6CategoryInfo.CategoryID == pCategoryID)
                {
                    return aCat;
                }
            }
            return null;
        }

		/// <summary>
		/// Prepends each ancestor's name with a backslash until it reaches a child of Root. With
		/// Root 1, A (2, parent 1), B (3, parent 2) and a name "C" passed with id 3, the result is
		/// "A\B\C". When the id is not found the method returns an empty string.
		/// </summary>
		private string FindCombineParentName(List<WMCategory> vCategory, long CategoryID, ref string szCategoryName)
		{
			foreach (WMCategory aCat in vCategory)
			{
				if (aCat.CategoryID == CategoryID)
				{
                    if (aCat.ixParentID != m_ixRootID)
                    {
						szCategoryName = aCat.Name + "\\" + szCategoryName;
						return FindCombineParentName(vCategory, aCat.ixParentID, ref szCategoryName);
					}
					szCategoryName = aCat.Name + "\\" + szCategoryName;
					return szCategoryName;
				}
			}
			return "";
		}

		/// <summary>
		/// Runs on the worker thread. Progress goes from 10 after the info table, to 20 after
		/// categories, and up to 100 over the records.
		/// </summary>
		private void m_ImportBackWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			// A missing file ends the worker without any progress report.
			if (!File.Exists(m_szFileName))
			{
				return;
			}

			ppWCDB ppcdb = new ppWCDB();
			m_iDBid = 0;
			m_iDBid = ppcdb.OpenWCF(m_szFileName);
			if (m_iDBid > 0)
			{
				List<WMUserDef> tblUserDef = null;
				List<WCV6CategoryMap> tblCategoryMap = new List<WCV6CategoryMap>();

				long lTableID = ppcdb.GetTableIDByName(m_iDBid, "PPwc_Info");
				long nRecord = ppcdb.GetNumberOfRecords(m_iDBid, lTableID);
				if (nRecord > 0)
				{
					long[] uuids = new long[nRecord];
					if (ppcdb.GetRecUuidList(m_iDBid, lTableID, ref nRecord, ref uuids))
					{
						// Only the first record of the info table is read; the key check and
						// user-defined fields depend on it having raw data.
						int iCategoryData = ppcdb.GetRawDataSize(m_iDBid, lTableID, uuids[0]);
						if (iCategoryData > 0)
						{
							WMCategoryInfo pDBInfo = new WMCategoryInfo();
							ppcdb.GetRawData(m_iDBid, lTableID, uuids[0], ref pDBInfo);

							// Buffer of capacity 256 that GetEncryptionInfo fills with the key
							// stored in the file, if any.
							System.Text.StringBuilder key = new System.Text.StringBuilder("", 256);
							// backup encrypt key in format 6.5
							bool hasEncryptInfo = ppcdb.GetEncryptionInfo(m_iDBid, lTableID, key);
							// An empty stored key skips the check, so unkeyed files import with
							// any m_szKey.
							if (!string.IsNullOrEmpty(key.ToString()))
                            {
								// WCF是有加密的
								if (m_szKey != key.ToString())
								{
									// Closes and reports (0, true) so the caller can ask for a key
									// and call begin again with it.
									ppcdb.CloseWCF(m_iDBid);
									m_ImportBackWorker.ReportProgress(0, true);
									return;
								}
                            }

							// These definitions are passed to GetOneRecord later so records can be
							// read with the file's custom fields; the list stays null if the info
							// table had no usable record.
							tblUserDef = new List<WMUserDef>();
							int iCount = 0;
							if (ppcdb.GetUserDefineInfoCount(m_iDBid, lTableID, ref iCount))
							{
								for (int i = 0; i < iCount; i++)
								{
									WMUserDef pUserDef = new WMUserDef();
									ppcdb.GetOneUserDefine(i, ref pUserDef);
									tblUserDef.Add(pUserDef);
								}
							}
						}
					}
				}
				m_ImportBackWorker.ReportProgress(10, false);
				// When categories are not kept, tblCategoryMap stays empty and every card falls
				// through to the default-category choice in the record loop.
				if (WSSystem.GetSystem().GetSyncSetting().WCFSetting.IsKeepCategoryInfo)
				{
					lTableID = ppcdb.GetTableIDByName(m_iDBid, "PPwc_Category");
					nRecord = ppcdb.GetNumberOfRecords(m_iDBid, lTableID);
					if (nRecord > 0)
					{
						long[] uuids = new long[nRecord];
						if (ppcdb.GetRecUuidList(m_iDBid, lTableID, ref nRecord, ref uuids))
						{
							List<WMCategory> tblCategory = new List<WMCategory>();
							foreach (long uuid in uuids)
							{
								WMCategory pCategory = null;
								if (ppcdb.GetOneCategory(m_iDBid, lTableID, uuid, out pCategory))
								{
									// The three special categories are found by exact name; their
									// ids are saved before the mapping pass because the mapping
									// code compares parent ids against m_ixRootID.
									if (pCategory.Name == "Root")
									{
										m_ixRootID = pCategory.CategoryID;
									}
									else if (pCategory.Name == "Unfiled")
									{
										m_ixUnfiledID = pCategory.CategoryID;
									}
									else if (pCategory.Name == "Recycling")
									{
										m_ixRecyclingID = pCategory.CategoryID;
									}

									// Categories with an empty name are left out of the list and
									// so never mapped.
									if (pCategory.Name.Length > 0)
										tblCategory.Add(pCategory);
								}

								if (m_ImportBackWorker.CancellationPending)
								{
									ppcdb.CloseWCF(m_iDBid);
									return;
								}
							}

							WCTreeView aTree = null;
							Guid dbid = WSSystem.GetSystem().GetCurrProject().DBID;
							List<WCV6CategoryMap> vEmbedCategoryMap = new List<WCV6CategoryMap>();
							// The local category tree for the default label; all lookups and new
							// category nodes below go through it.
							WSResult ret = WSSystem.GetSystem().GetDB().GetDBTree(dbid, (int)WSSystem.GetSystem().GetDefaultLabel(), out aTree);
							foreach (WMCategory aCat in tblCategory)
							{
								if (m_ImportBackWorker.CancellationPending)
								{
									ppcdb.CloseWCF(m_iDBid);
									return;
								}
								// The three special WCF categories map to the fixed local root,
								// unfiled and recycle bin ids, taking the local display name from
								// the tree.
								if (aCat.Name == "Root")
								{
									WCV6CategoryMap aMap = new WCV6CategoryMap();
									aMap.V6CategoryInfo = aCat;
									aMap.szGuid = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT);
									aMap.szName = aTree.GetCategoyName(aMap.szGuid);
									tblCategoryMap.Add(aMap);
								}
								else if (aCat.Name == "Unfiled")
								{
									WCV6CategoryMap aMap = new WCV6CategoryMap();
									aMap.V6CategoryInfo = aCat;
									aMap.szGuid = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_UNFILED);
									aMap.szName = aTree.GetCategoyName(aMap.szGuid);
									tblCategoryMap.Add(aMap);
								}
								else if (aCat.Name == "Recycling")
								{
									WCV6CategoryMap aMap = new WCV6CategoryMap();
									aMap.V6CategoryInfo = aCat;
									aMap.szGuid = WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_RECYCLEBIN);
									aMap.szName = aTree.GetCategoyName(aMap.szGuid);
									tblCategoryMap.Add(aMap);
								}
								else
								{
									WCV6CategoryMap aMap = new WCV6CategoryMap();
									aMap.V6CategoryInfo = aCat;
									// A top-level WCF category is merged with a same-named local
									// category under the default label, or created under that
									// label's root with a new id. If AddCategoryNode fails, the
									// category stays unmapped and its cards fall back later.
									if (aCat.ixParentID == m_ixRootID)
									{
										if (aTree.IsCategoryNameExist(aCat.Name, (int)WSSystem.GetSystem().GetDefaultLabel()))
										{
											aMap.szGuid = aTree.GetCategoryID((int)WSSystem.GetSystem().GetDefaultLabel(), aCat.Name);
											aMap.szName = aCat.Name;
											tblCategoryMap.Add(aMap);
										}
										else
										{
											Category aNewCat = new Category();
											aNewCat.ParentID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WSSystem.GetSystem().GetDefaultLabel()));
											aNewCat.CategoryID = WSUtility.GetWCID();
											aNewCat.LabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
											aNewCat.CategoryName = aCat.Name;
											WSResult db_ret = aTree.AddCategoryNode(aNewCat, false);
											if (db_ret.Success)
											{
												aMap.szGuid = aNewCat.CategoryID;
												aMap.szName = aCat.Name;
												tblCategoryMap.Add(aMap);
											}
										}
									}
									else if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
									{
										// CMM_KEEP_ROOT merges a nested category into its
										// top-level ancestor, so cards in A\B\C land in local A.
										if (WSSystem.GetSystem().GetSyncSetting().WCFSetting.CategoryMergeMetohd == DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_KEEP_ROOT)
										{
											WMCategory pRootCategory = FindRootCategory(tblCategory, aCat.CategoryID);
											if (aTree.IsCategoryNameExist(pRootCategory.Name, (int)WSSystem.GetSystem().GetDefaultLabel()))
											{
												aMap.szGuid = aTree.GetCategoryID((int)WSSystem.GetSystem().GetDefaultLabel(), pRootCategory.Name);
												aMap.szName = pRootCategory.Name;
												tblCategoryMap.Add(aMap);
											}
											else
											{
												Category aNewCat = new Category();
												aNewCat.ParentID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WSSystem.GetSystem().GetDefaultLabel()));
												aNewCat.CategoryID = WSUtility.GetWCID();
												aNewCat.LabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
												aNewCat.CategoryName = pRootCategory.Name;
												WSResult db_ret = aTree.AddCategoryNode(aNewCat, false);
												if (db_ret.Success)
												{
													aMap.szGuid = aNewCat.CategoryID;
													aMap.szName = pRootCategory.Name;
													tblCategoryMap.Add(aMap);
												}
											}
										}
										else
										{
											// Otherwise the full path becomes one category name.
											// For C under B under A, the name is "A\B\C", which is
											// then matched or created at the top level.
											string szCateoryName = aCat.Name;
											szCateoryName = FindCombineParentName(tblCategory, aCat.ixParentID, ref szCateoryName);

											if (aTree.IsCategoryNameExist(szCateoryName, (int)WSSystem.GetSystem().GetDefaultLabel()))
											{
												aMap.szGuid = aTree.GetCategoryID((int)WSSystem.GetSystem().GetDefaultLabel(), szCateoryName);
												aMap.szName = szCateoryName;
												tblCategoryMap.Add(aMap);
											}
											else
											{
												Category aNewCat = new Category();
												aNewCat.ParentID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WSSystem.GetSystem().GetDefaultLabel()));
												aNewCat.CategoryID = WSUtility.GetWCID();
												aNewCat.LabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
												aNewCat.CategoryName = szCateoryName;
												WSResult db_ret = aTree.AddCategoryNode(aNewCat, false);
												if (db_ret.Success)
												{
													aMap.szGuid = aNewCat.CategoryID;
													aMap.szName = szCateoryName;
													tblCategoryMap.Add(aMap);
												}
											}
										}
									}
									else
									{
										aMap.szName = aCat.Name;
                                        aMap.szGuid = WSUtility.GetWCID();
										WCV6CategoryMap pParentMap = FindParentCategoryMap(tblCategoryMap, aCat.ixParentID);
										if (pParentMap != null)
										{
											// With the parent placed, a same-named child under it
											// is reused by id; otherwise the child is created
											// under the parent with the id generated just above.
											if (aTree.IsCategoryExist(pParentMap.szGuid))
											{
												int lLabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
												if (!aTree.IsCategoryExist(pParentMap.szGuid, aMap.szName, lLabelID))
												{
													Category aNewCat = new Category();
													aNewCat.ParentID = pParentMap.szGuid;
													aNewCat.CategoryID = aMap.szGuid;
													aNewCat.LabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
													aNewCat.CategoryName = aMap.szName;
													WSResult db_ret = aTree.AddCategoryNode(aNewCat, false);
													if (db_ret.Success)
													{
														tblCategoryMap.Add(aMap);
													}
												}
												else
												{
													string szCategoryID = aTree.GetCategoryID(lLabelID, aMap.szName, pParentMap.szGuid);
													aMap.szGuid = szCategoryID;
													tblCategoryMap.Add(aMap);
												}
											}
											else
											{
												// Parent mapped but not yet in the tree: queued for
												// the commit loop below.
												vEmbedCategoryMap.Add(aMap);
											}
										}
										else
										{
											// Parent not mapped yet: queue every ancestor up to
											// Root with a fresh Guid, then the category itself, so
											// the commit loop can place them top down.
											WMCategory pParentCategory = FindParentCategory(tblCategory, aCat.ixParentID);
											while (pParentCategory != null)
											{
												if (pParentCategory.CategoryID == m_ixRootID)
												{
													break;
												}

												WCV6CategoryMap pCategoryMap = new WCV6CategoryMap();
												pCategoryMap.V6CategoryInfo = pParentCategory;
												pCategoryMap.szGuid = Guid.NewGuid().ToString();
												pCategoryMap.szName = pParentCategory.Name;
												bool bAlreadyCreated = false;
												// determine if element exists...
												foreach (WCV6CategoryMap aCheck in vEmbedCategoryMap)
												{
													// An ancestor already queued is recognised by the
													// same name and the same WCF parent id, so several
													// children of one parent queue it once.
													if (aCheck.szName == pCategoryMap.szName && aCheck.V6CategoryInfo.ixParentID == pCategoryMap.V6CategoryInfo.ixParentID)
													{
														bAlreadyCreated = true;
													}
												}
												if (!bAlreadyCreated)
												{
													vEmbedCategoryMap.Add(pCategoryMap);
												}
												pParentCategory = FindParentCategory(tblCategory, pParentCategory.ixParentID);
											}
											// the category itself waits for its parents too
											vEmbedCategoryMap.Add(aMap);
										}
									}
								}
							}

							// re-iterate embed category to commit 
							while (vEmbedCategoryMap.Count > 0)
							{
								// Each pass commits the first queued entry whose parent is now
								// mapped, then removes it and restarts. Restarting is required
								// because the foreach cannot go on after Remove. A pass that
								// removes nothing ends the loop.
								int nEmbed = vEmbedCategoryMap.Count;
								foreach (WCV6CategoryMap aCheck in vEmbedCategoryMap)
								{
									WCV6CategoryMap pParentMap = FindParentCategoryMap(tblCategoryMap, aCheck.V6CategoryInfo.ixParentID);
									if (pParentMap != null)
									{
										if (aTree.IsCategoryExist(pParentMap.szGuid))
										{
											int lLabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
											if (!aTree.IsCategoryExist(pParentMap.szGuid, aCheck.szName, lLabelID))
											{
												Category aNewCat = new Category();
												aNewCat.ParentID = pParentMap.szGuid;
												aNewCat.CategoryID = aCheck.szGuid;
												aNewCat.LabelID = (int)WSSystem.GetSystem().GetDefaultLabel();
												aNewCat.CategoryName = aCheck.szName;
												WSResult db_ret = aTree.AddCategoryNode(aNewCat, false);
												if (db_ret.Success)
												{
													tblCategoryMap.Add(aCheck);
												}
											}
											else if (FindParentCategoryMap(tblCategoryMap, aCheck.V6CategoryInfo.CategoryID) == null)
											{
												aCheck.szGuid = aTree.GetCategoryID(lLabelID, aCheck.szName, pParentMap.szGuid);
												tblCategoryMap.Add(aCheck);
											}
										}

										vEmbedCategoryMap.Remove(aCheck);
										break;
									}
								}
								// an entry whose parent never enters the map can't be placed; stop with it left out
								if (vEmbedCategoryMap.Count == nEmbed)
									break;
							}
						}
					}

					// Checked again because the category loops return only from inside their own
					// iterations.
					if (m_ImportBackWorker.CancellationPending)
					{
						ppcdb.CloseWCF(m_iDBid);
						return;
					}

					m_ImportBackWorker.ReportProgress(20, false);
				}
				else
				{
					m_ImportBackWorker.ReportProgress(20, false);
				}

				// Card ids found in the recycling category are collected here across all records
				// and checked after each AddCard.
				lTableID = ppcdb.GetTableIDByName(m_iDBid, "PPwc_Record");
				List<string> vRemoveCardIDList = new List<string>();
				nRecord = ppcdb.GetNumberOfRecords(m_iDBid, lTableID);
				if (nRecord > 0)
				{
					Guid dbid = WSSystem.GetSystem().GetCurrProject().DBID;
					long[] uuids = new long[nRecord];

					// Begun before reading the record list; the completion handler ends it,
					// including after a cancel or an early return below.
					WSSystem.GetSystem().GetDB().BeginTransaction(dbid);
					if (ppcdb.GetRecUuidList(m_iDBid, lTableID, ref nRecord, ref uuids))
					{
						int index = 0;
						foreach (long uuid in uuids)
						{
							WSCard aCard = null;

							WCV6CategoryMap pRootMap = null;
							ExtraField aExtraField;

							if (m_ImportBackWorker.CancellationPending)
							{
								ppcdb.CloseWCF(m_iDBid);
								return;
							}

							if (ppcdb.GetOneRecord(m_iDBid, lTableID, uuid, tblUserDef, out aCard, out aExtraField))
							{
								SetExtraField(ref aCard, aExtraField);
								// Any status other than new is imported as read.
								if (aCard.CardStauts == CARD_STATUS.CC_NEW)
									aCard.CardStauts = MiriVio.CARD_STATUS.CC_NEW;
								else
									aCard.CardStauts = MiriVio.CARD_STATUS.CC_READ;

								if (aCard.Category.Count > 0)
								{
									// The card arrives with WCF category ids; the first one is
									// kept and replaced by its mapped local id and name, and its
									// map entry is remembered so the next loop skips it.
									string lCategoryID = aCard.Category[0].ID;
									aCard.Category.RemoveAll();
									foreach (WCV6CategoryMap aMap in tblCategoryMap)
									{
										if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate)
										{
											// Need to add only one category if treemode is one-level
											if (aCard.Category.Count > 0)
												break;
										}
										
										if (aMap.V6CategoryInfo.CategoryID.ToString() == lCategoryID)
										{
											aCard.Category.AddCate(aMap.szGuid, aMap.szName);
											pRootMap = aMap;
											break;
										}
									}
								}

								// Adds every other mapped category whose child record list
								// contains this record's uuid. The local root and the already
								// added first category are skipped. Membership in the recycle bin
								// only marks the card for removal.
								foreach (WCV6CategoryMap aMap in tblCategoryMap)
								{
									if (aMap.szGuid == WCSpecCategory.ConvertID2String(WCSpecCate.SPCATE_LOCAL_ROOT))
										continue;
									if (aMap == pRootMap)
										continue;

									foreach (long lkey in aMap.V6CategoryInfo.vChildRecord)
									{
										if (m_ImportBackWorker.CancellationPending)
										{
											ppcdb.CloseWCF(m_iDBid);
											return;
										}

										if (lkey == uuid)
										{
											if (WCSpecCategory.IsRecycle(aMap.szGuid))
											{
												vRemoveCardIDList.Add(aCard.CardID);
											}
											else
											{
												if (WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate)
												{
													// Need to add only one category if treemode is one-level
													if (aCard.Category.Count > 0)
														break;
												}
												aCard.Category.AddCate(aMap.szGuid, aMap.szName);
											}
										}
									}
								}

								// A card with no mapped category goes to the category currently
								// selected in the card collection. If that is the recycle bin,
								// root, favorites or the UnCheck category, it goes to the default
								// label's Unfiled category instead.
								if (aCard.Category.Count <= 0)
								{
									CateItem aCateItem = GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
									if (!(!WCSpecCategory.IsRecycle(aCateItem.ID) &&
										!WCSpecCategory.IsRoot(aCateItem.ID) &&
										!WCSpecCategory.IsFavorite(aCateItem.ID)) ||
										WCSpecCategory.IsUnCheck(aCateItem.ID))
									{
										string szUnfiled = WCSpecCategory.ConvertID2String(WCSpecCategory.GetUnFiled(WSSystem.GetSystem().GetDefaultLabel()));
										aCard.Category.AddCate(szUnfiled, "");
									}
									else
									{
										aCard.Category.RemoveAll();
										aCard.Category.AddCate(aCateItem.ID, aCateItem.Name);
									}
								}

								// Every imported card is stored under the default label, whatever
								// its source.
								aCard.LabelID = WSSystem.GetSystem().GetDefaultLabel();
								WSResult ret;
                                // With duplicate checking on, the AddCard overload with extra
                                // flags is used; in both branches a card marked from the recycling
                                // category is removed from its categories after it is added.
                                if (WSSystem.GetSystem().GetSyncSetting().WCFSetting.IsCheckDuplicate)
                                {
									ret = WSSystem.GetSystem().GetDB().AddCard(dbid, aCard, true, false, false);
                                    if (ret.Success)
                                    {
										if (vRemoveCardIDList.Contains(aCard.CardID))
										{
											WSSystem.GetSystem().GetDB().DeleteCardFromCategory(dbid, aCard);
										}
                                    }
                                }
								else
                                {
									ret = WSSystem.GetSystem().GetDB().AddCard(dbid, aCard, true);
									if (ret.Success)
									{
										if (vRemoveCardIDList.Contains(aCard.CardID))
										{
											WSSystem.GetSystem().GetDB().DeleteCardFromCategory(dbid, aCard);
										}
									}
								}
								// A failed add is logged and reported as -1, but the loop goes on
								// with the next record, so later progress reports follow the
								// failure.
								if (!ret.Success)
								{
									WSSystem.GetSystem().WriteLog("WCFImport", LOG_LEVEL.ERROR, "DB AddCard failed:" + ret.RetMsg);
									m_ImportBackWorker.ReportProgress(-1, false);
								}
                                else successCount++;
							}
							++index;
							// Records fill the range above 20. With 4 records, the first gives 1 *
							// 80 / 4 + 20 = 40 and the last gives 100. The index also advances for
							// records that GetOneRecord could not read.
							int iPercentage = (index * 80) / (int)nRecord + 20;
							m_ImportBackWorker.ReportProgress(iPercentage, false);
						}
					}
				}
				ppcdb.CloseWCF(m_iDBid);
			}
			else
			{
				// OpenWCF returned no handle, so the import fails without touching the database.
				m_ImportBackWorker.ReportProgress(-1, false);
			}
		}

		/// <summary>
		/// Rebuilds the card's Note field as its existing note followed by one "label:value" line
		/// for each extra field that is set. For a note "hi" and only a spouse name, the note
		/// becomes "hi", a newline, then the spouse label, ":", the name and a newline. With a null
		/// extraField the card is left unchanged.
		/// </summary>
		private void SetExtraField(ref WSCard aCard, ExtraField extraField)
		{
			if (extraField != null)
			{
				string szOutput = "";
				if (aCard.Note != null && aCard.Note.Length > 0)
					szOutput = aCard.Note + "\n";
                if (extraField.Other != null && extraField.Other.Length > 0)
                    szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_OTHER) + ":" + extraField.Other + "\n";
                if (extraField.Spouse != null && extraField.Spouse.Length > 0)
                    szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_SPOUSE) + ":" + extraField.Spouse + "\n";
                if (extraField.Gender == ExtraField.GenderType.GT_MALE)
                    szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_GENDER) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_GENDER_MALE) + "\n";
                else if (extraField.Gender == ExtraField.GenderType.GT_FEMALE)
                    szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_GENDER) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_GENDER_FEMALE) + "\n";

                // Blood types are written as fixed letters after the localized label; a value
                // outside the four cases adds no line.
                switch (extraField.Blood)
                {
                    case ExtraField.BloodType.BT_A:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_BLOOD) + ":A\n";
                        break;
                    case ExtraField.BloodType.BT_B:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_BLOOD) + ":B\n";
                        break;
                    case ExtraField.BloodType.BT_AB:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_BLOOD) + ":AB\n";
                        break;
                    case ExtraField.BloodType.BT_O:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_BLOOD) + ":O\n";
                        break;
                }

                // Each zodiac sign adds its localized name; values outside the twelve cases add
                // nothing.
                switch (extraField.Antronomy)
                {
                    case ExtraField.AntronomyType.AT_Aquarius:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_AQUARIUS) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Pisces:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_PIECES) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Aries:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_ARIES) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Taurus:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_TAURUS) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Gemini:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_GEMINI) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Cancer:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_CANCER) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Leo:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_LEO) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Virgo:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_VIRGO) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Libra:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_LIBRA) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Scorpio:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_SCORPIO) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Sagittarius:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_SAGITTARIUS) + "\n";
                        break;
                    case ExtraField.AntronomyType.AT_Capricorn:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_ANTRONOMY_CAPRICORN) + "\n";
                        break;
                }

                // Each education value is paired with the localized string id shown in its own
                // case; values outside these cases add no line.
                switch (extraField.EduBg)
                {
                    case ExtraField.EduBgType.EB_Unknown:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_PRIMARY) + "\n";
                        break;
                    case ExtraField.EduBgType.EB_JuniorHigh:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_JUNIOR) + "\n";
                        break;
                    case ExtraField.EduBgType.EB_Bachelor:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_SENIOR) + "\n";
                        break;
                    case ExtraField.EduBgType.EB_Doctor:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_COLLEGE) + "\n";
                        break;
                    case ExtraField.EduBgType.EB_Graduated:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_UNIVERSITY) + "\n";
                        break;
                    case ExtraField.EduBgType.EB_LowGrade:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_MASTER) + "\n";
                        break;
                    case ExtraField.EduBgType.EB_Master:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_DOCTOR) + "\n";
                        break;
                    case ExtraField.EduBgType.EB_Professional:
                        szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU) + ":" + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_EDU_OTHER) + "\n";
                        break;
                }
                if (extraField.Child != null && extraField.Child.Length > 0)
                    szOutput = szOutput + GetSystem().GetUIString("WSYSTEM.MLG", (int)MLG_WSYSTEM.strID.ID_FIELD_CHILD) + ":" + extraField.Child + "\n";

                // The assembled text replaces the Note field even when no extra line was added.
                WSField aField = new WSField(WCFieldID.Note, szOutput);
				aCard.SetField(ref aField);
			}
		}

		/// <summary>
		/// uPercentage is -1 on failure and 0 to 100 otherwise; bNeedKey is true only for the
		/// key-mismatch report.
		/// </summary>
		public delegate void importWcfDelegate(int uPercentage, bool bNeedKey);
	}
}

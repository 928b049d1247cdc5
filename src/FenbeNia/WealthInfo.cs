/*
 * Keeps one currency amount per type as a decimal string and parses it to ulong on every read.
 * Setting Value writes the new string through ES2 under a key chosen by type and saves
 * PlayerPrefs. It also plays a sound when the amount grows and refreshes on-screen labels tagged
 * with that type. GachaValue does the same but skips the label refresh. CheckWealth compares the
 * player's array PDataBase.wealth, indexed by type, with a required amount, then opens a top-up
 * popup on shortage or optionally deducts on success.
 */
using UnityEngine;
using System;

namespace FenbeNia {
    /// <summary>
    /// 재화정보.
    /// </summary>
    [Serializable]
    public class WealthInfo
    {
        /// <summary>
        /// 재화 타입.
        /// </summary>
        public enum Type
        {
            gacha,
            voice,
            cash,
        }

        public enum TypeKor
        {
            뽑기권,
            청취권,
            골드,
        }

        /// <summary>
        /// The amount is held as text; every read of Value parses it, so it has to stay an unsigned
        /// decimal.
        /// </summary>
        string value;

        //생성자.
        public WealthInfo() {}

        public WealthInfo(Type type, long value) {
            // type is set before Init because Init picks the storage key from it.
            this.type = (int)type;

            // Init returns true only when value is 0 and a saved entry exists: new
            // WealthInfo(Type.cash, 0) takes the saved amount, while new WealthInfo(Type.cash, 30)
            // stores 30 regardless of any save.
            if (Init(value))
                return;
            else
                this.value = value.ToString();
        }

        public WealthInfo(int type, long value = 0) {
            this.type = type;

            if (Init(value))
                return;
            else
                this.value = value.ToString();
        }

        public WealthInfo(Type type, XMLTable.ConstantsTable.Type constType) {
            this.type = (int)type;
            // The amount comes from the constants-table row at constType's numeric value, then
            // follows the same zero-means-saved rule.
            int value = XMLTableManager.constantsTable[(int)constType].Value;

            if (Init(value))
                return;
            else
                this.value = value.ToString();
        }

		/// <summary>
		/// 재화 타입 프로퍼티.
		/// </summary>
		public virtual int type { get; private set; }
		/// <summary>
		/// 재화 수량 프로퍼티.
		/// </summary>
        public virtual ulong Value {
            get {
                return ulong.Parse(value);
            } private set
            {
                // A sound plays only on an increase; lowering or keeping the amount is silent.
                if (ulong.Parse(this.value) < value)
                {
                    PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXWealth[type]);
                }

                this.value = value.ToString();

				//Save.
				ES2.Save<string>(this.value, PrefsKeyString(type));
				UnityEngine.PlayerPrefs.Save();

				//Update Ui.
				UpdateWealthInfo();
            }
        }

        /// <summary>
        /// Same as Value, except its setter does not refresh on-screen labels.
        /// </summary>
        public virtual ulong GachaValue
        {
            get
            {
                return ulong.Parse(value);
            }
            private set
            {
                if (ulong.Parse(this.value) < value)
                {
                    PrinoToSingletonNewGameObject<UIManager>.Instance.AudioPlay(Constants.mainSFXWealth[type]);
                }

                this.value = value.ToString();

                //Save.
                ES2.Save<string>(this.value, PrefsKeyString(type));
                UnityEngine.PlayerPrefs.Save();

            }
        }

        public virtual string ValueToString
        {
            get
            {
                // n0 formats with group separators and no decimals; under an English culture,
                // 1234567 shows as 1,234,567.
                return Value.ToString("n0");
            }
        }

        /// <summary>
        /// 초기화.
        /// </summary>
        bool Init(long _value) {
            // A nonzero amount never reads the save, so explicit amounts override stored ones.
            if (_value == 0) {
                if (ES2.Exists(PrefsKeyString(type))) {
                    value = ES2.Load<string>(PrefsKeyString(type));
                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// 재화 수량 설정 함수.
		/// </summary>
		/// <param name="val">변경할 재화 수량.</param>
        public void SetValue(ulong val) {
			Value = val;
		}

		/// <summary>
		/// 재화 증가 함수.
		/// </summary>
		/// <param name="val">증가할 재화 수량.</param>
        public void AddValue(ulong val, bool toastFlag = true) {
            // ulong addition wraps on overflow, so a sum smaller than the old value means it
            // wrapped, and the amount is clamped: with Value = ulong.MaxValue - 1 and val = 5, the
            // sum is 3 and MaxValue is stored.
            ulong newValue = Value + val;
            if (newValue < Value) {
                Value = ulong.MaxValue;
            }
            else {
                Value = newValue;
            }

			// Only type 2, TypeKor.골드 (the same position as Type.cash), shows a toast with the
			// added amount, and toastFlag can suppress it.
			if (type == (int)TypeKor.골드)
			{

				//Toast.
				if (toastFlag)
				{
					UIFramework.Instance.SetToast(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.getWealth, 0), (TypeKor)type, val));
				}

			}
        }

        public void AddGachaValue(ulong val)
        {
            ulong newValue = GachaValue + val;
            if (newValue < GachaValue)
            {
                GachaValue = ulong.MaxValue;
            }
            else
            {
                GachaValue = newValue;
            }

            // Unlike AddValue, this toast cannot be suppressed, and labels stay stale because
            // GachaValue's setter skips the refresh.
            if (type == (int)TypeKor.골드)
            {
                UIFramework.Instance.SetToast(string.Format(XMLTable.StringTable.GetMent(Enums.StringTableType.getWealth, 0), (TypeKor)type, val));
            }
        }

        /// <summary>
        /// 재화정보 갱신.
        /// </summary>
        public void UpdateWealthInfo() {
            // Every object carrying the tag built from this type's number gets the formatted
            // amount.
            GameObject[] labels = GameObject.FindGameObjectsWithTag("Wealth Info Value Label Type : "+type);
            foreach(var label in labels)
                label.GetComponent<UILabel>().text = ValueToString;
		}

        /// <summary>
        /// 팝업 오픈형식으로 보유재화 검사.
        /// </summary>
        /// <param name="wi"></param>
        /// <param name="popupText"></param>
        /// <param name="successAct"></param>
        /// <param name="failureAct"></param>
        /// <param name="successArg"></param>
        public static void CheckWealthSuccessPu(FenbeNia.WealthInfo wi, string popupText, System.Action<object> successAct, System.Action<object> failureAct, object successArg)
        {
            // Checks without deducting. On shortage, CheckWealth has already opened the top-up
            // popup and nothing more happens here; on success, a two-button confirm opens whose OK
            // runs successAct with successArg.
            FenbeNia.WealthInfo.ErrorCode ec = FenbeNia.WealthInfo.CheckWealth(wi, false, failureAct);
            if (ec == FenbeNia.WealthInfo.ErrorCode.S_OK)
            {
                PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(popupText, "NOTICE", UIFramework.ButtonType.two, successAct, successArg);
            }
        }

        /// <summary>
        /// The first three codes sit in Type order, so casting a type gives its shortage code:
        /// gacha gives E_NoWealth0, voice gives E_NoWealth1 and cash gives E_NoCash.
        /// </summary>
        public enum ErrorCode { E_NoWealth0, E_NoWealth1,E_NoCash, E_Max, S_OK }

        public static ErrorCode CheckWealth(FenbeNia.WealthInfo targetWI, bool isSetWealth = false, System.Action<object> failureAct = null) {
            return CheckWealth(PDataBase.wealth, targetWI, isSetWealth, failureAct);
        }

		private static ErrorCode CheckWealth(FenbeNia.WealthInfo[] playerWI, FenbeNia.WealthInfo targetWI, bool isSetWealth = false, System.Action<object> failureAct = null, System.Action<object> successAct = null) {

			// The player's entry is looked up by the target's type, so that type has to be a valid
			// index into playerWI.
			if (playerWI[targetWI.type].Value < targetWI.Value) {

				// $0 in the shortage message is replaced with the TypeKor name of the missing
				// currency.
				string popupText = XMLTable.StringTable.GetMent(Enums.StringTableType.noWealth, 0).Replace("$0", ((TypeKor)targetWI.type).ToString());
                string spriteName = string.Empty;

                PuCharge.PuChargeState chargeState = PuCharge.PuChargeState.premium;
                switch (targetWI.type)
                {
                    case (int)FenbeNia.WealthInfo.Type.gacha:
                        spriteName = "ticket1_2";
                        chargeState = PuCharge.PuChargeState.gacha;
                        break;
                    case (int)FenbeNia.WealthInfo.Type.voice:
                        spriteName = "ticket2_2";
                        chargeState = PuCharge.PuChargeState.listen;
                        break;
                    case (int)FenbeNia.WealthInfo.Type.cash:
                        spriteName = "gold_2";
                        chargeState = PuCharge.PuChargeState.gold;
                        break;
                }

                // This opens a layout-1 popup with two buttons and passes chargeState as the
                // argument, so on OK, failureAct receives the PuChargeState for the missing
                // currency.
                PrinoToSingletonGameObject<UIFramework>.Instance.OpenPopup(popupText, "NOTICE", UIFramework.ButtonType.two, failureAct, chargeState, 1, spriteName);

                Debug.LogWarning("[ PrinoTo F/W Log ] " + (TypeKor)targetWI.type + " 부족.");

				return (ErrorCode)(targetWI.type);
			}

			if (isSetWealth) {
                // Deducting goes through the Value setter, so the new amount is saved and the
                // labels refresh: holding 100 with 30 required leaves 70.
                playerWI[targetWI.type].Value -= targetWI.Value;
			}

			return ErrorCode.S_OK;
		}

		string PrefsKeyString(int _type) {
			string ret = string.Empty;
			// Types 0 to 2 map to their storage keys; any other type gets string.Empty.
			switch (_type) {
				case 0: ret = PDataBase.DataKey.ES2ID_wealthInfo_value_0; break;
				case 1: ret = PDataBase.DataKey.ES2ID_wealthInfo_value_1; break;
				case 2: ret = PDataBase.DataKey.ES2ID_wealthInfo_value_2; break;
			}
			return ret;
		}
    }
}

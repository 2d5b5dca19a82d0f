/*
 * Holds the list of CharacterModel entries, adds copies of another list's characters, and hands
 * out the next free hero index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using solrezo.Character;

namespace solrezo.Character
{
    [SelectionBase]
    public class ListCharacter
    {
        public List<CharacterModel> listCharacters = new List<CharacterModel>();

        /// <summary>
        /// Appends rather than replaces: existing entries stay, so calling this twice with the same
        /// source doubles its characters. Each copy is made by CopyDataFromOtherChar.
        /// </summary>
        public void CopyDataFromOther(ListCharacter _other)
        {
            for (int i = 0; i < _other.listCharacters.Count; i++)
            {
                var heroModel = new CharacterModel();
                var temp = _other.listCharacters[i];
                heroModel.CopyDataFromOtherChar(temp);
                listCharacters.Add(heroModel);
            }

        }

        public void AddNewCharacterModel(CharacterModel _newChar)
        {
            listCharacters.Add(_newChar);
        }

        /// <summary>
        /// Returns one more than the highest index, or 1 for an empty list. Example: indexes 1, 4
        /// and 2 give 5. The sort serves only to find that maximum.
        /// </summary>
        public int GetNewHeroIndex()
        {
            var listHeroCountIndex=listCharacters.OrderByDescending(o => o.index).ToList();
            if (listHeroCountIndex.Count > 0)
            {
                return listHeroCountIndex[0].index + 1;
            }

            return 1;
        }

    }

}

/*
 * Builds random passwords from four character groups: digits, uppercase, lowercase and symbols.
 * Each autoPassword variant splits the length into blocks whose size is the number of groups it
 * draws from. Even-indexed blocks take characters from randomly chosen groups, odd-indexed blocks
 * take one character from each group in order, and leftover characters come from random groups.
 * getSort then shuffles the whole string so the block pattern does not show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VELLEREN
{
    public class autoPWD
    {
        /// <summary>
        /// A Random subclass whose Sample draws from RNGCryptoServiceProvider, so the Random
        /// methods built on Sample use cryptographic bytes.
        /// </summary>
        private class CryptoRandom : Random
        {
            private readonly RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

            protected override double Sample()
            {
                byte[] buf = new byte[8];
                rng.GetBytes(buf);
                // Shifting out 11 bits leaves a 53-bit integer, the width of a double's mantissa.
                // Dividing by 2^53 gives a value in [0, 1); all-ones bits give (2^53-1)/2^53, just
                // below 1.
                return (BitConverter.ToUInt64(buf, 0) >> 11) / (double)(1UL << 53);
            }
        }

        #region 密碼

        /// <summary>
        /// 分類群
        /// </summary>
        public List<string> pwdGroup()
        {
            string pwdG1 = "0123456789";      //數字群
            string pwdG2 = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";    //大寫文字群
            string pwdG3 = "abcdefghijklmnopqrstuvwxyz";    //小寫文字群
            string pwdG4 = "~!@#$%^&*?_";   //符號群

            List<string> gs = new List<string>();
            gs.Add(pwdG1);
            gs.Add(pwdG2);
            gs.Add(pwdG3);
            gs.Add(pwdG4);

            return gs;
        }

        /// <summary>
        ///  群體抽取亂數
        /// </summary>
        public string pwdGroup(Random rand, List<string> gs, int g)
        {
            // g must be a valid index into gs, 0 to 3 for the list from pwdGroup(). One character
            // is picked uniformly from that group.
            string gt = gs[g];
            int ns = rand.Next(0, gt.Length);
            return gt.Substring(ns, 1);
        }

        /// <summary>
        /// 長度亂數群出
        /// </summary>
        public string autoPasswordA(int len)
        {
            if (len <= 0) return "";
            string pwds = "";
            int yG = len % 1;//餘數
            int xG = len / 1;   //除數

            Random rand = new CryptoRandom();

            List<string> gs = pwdGroup();

            // Next(0, 1) always returns 0, so every character comes from the digit group; for
            // example, len 6 gives six digits.
            for (int i = 0; i < xG; i++)
            {
                if (i % 2 == 0)
                {
                    int ng = 0;
                    ng = rand.Next(0, 1);
                    pwds += pwdGroup(rand, gs, ng);

                }
                else
                {
                    pwds += pwdGroup(rand, gs, 0);
                }
            }
            if (yG > 0)
            {
                for (int i = 0; i < yG; i++)
                {
                    int ng = rand.Next(0, 1);
                    pwds += pwdGroup(rand, gs, ng);
                }
            }
            pwds = getSort(pwds);
            return pwds;

        }

        public string autoPasswordB(int len)
        {
            if (len <= 0) return "";
            string pwds = "";
            int yG = len % 2;   //餘數
            int xG = len / 2;   //除數

            Random rand = new CryptoRandom();

            List<string> gs = pwdGroup();

            // Blocks here are two characters long and use only digits and uppercase. For len 5: xG
            // is 2 and yG is 1, so block 0 has two random picks, block 1 adds a digit and then an
            // uppercase letter, and one leftover pick makes five characters.
            for (int i = 0; i < xG; i++)
            {
                if (i % 2 == 0)
                {
                    int ng = 0;
                    ng = rand.Next(0, 2);
                    pwds += pwdGroup(rand, gs, ng);
                    ng = rand.Next(0, 2);
                    pwds += pwdGroup(rand, gs, ng);
                }
                else
                {
                    pwds += pwdGroup(rand, gs, 0);
                    pwds += pwdGroup(rand, gs, 1);

                }
            }
            if (yG > 0)
            {
                for (int i = 0; i < yG; i++)
                {
                    int ng = rand.Next(0, 2);
                    pwds += pwdGroup(rand, gs, ng);
                }
            }
            pwds = getSort(pwds);
            return pwds;

        }
        public string autoPasswordC(int len)
        {
            if (len <= 0) return "";
            string pwds = "";
            int yG = len % 3;   //餘數
            int xG = len / 3;   //除數

            Random rand = new CryptoRandom();

            List<string> gs = pwdGroup();

            // Blocks of three draw only from the first three groups, so symbols never appear. Each
            // odd block adds one digit, one uppercase and one lowercase letter.
            for (int i = 0; i < xG; i++)
            {
                if (i % 2 == 0)
                {
                    int ng = 0;
                    ng = rand.Next(0, 3);
                    pwds += pwdGroup(rand, gs, ng);
                    ng = rand.Next(0, 3);
                    pwds += pwdGroup(rand, gs, ng);
                    ng = rand.Next(0, 3);
                    pwds += pwdGroup(rand, gs, ng);
                }
                else
                {
                    pwds += pwdGroup(rand, gs, 0);
                    pwds += pwdGroup(rand, gs, 1);
                    pwds += pwdGroup(rand, gs, 2);

                }
            }
            if (yG > 0)
            {
                for (int i = 0; i < yG; i++)
                {
                    int ng = rand.Next(0, 3);
                    pwds += pwdGroup(rand, gs, ng);
                }
            }
            pwds = getSort(pwds);
            return pwds;

        }

        public string autoPassword(int len)
        {
            if (len <= 0) return "";
            string pwds = "";
            int yG = len % 4;   //餘數
            int xG = len / 4;   //除數

            Random rand = new CryptoRandom();

            List<string> gs = pwdGroup();

            // For len 10: xG is 2 and yG is 2. Block 0 has four random-group picks, block 1 adds
            // one character from each group, and two leftover picks follow. Only a length of 8 or
            // more reaches an odd block, so only then is every group certain to appear.
            for (int i = 0; i < xG; i++)
            {
                if (i % 2 == 0)
                {
                    int ng = 0;
                    ng = rand.Next(0, 4);
                    pwds += pwdGroup(rand, gs, ng);
                    ng = rand.Next(0, 4);
                    pwds += pwdGroup(rand, gs, ng);
                    ng = rand.Next(0, 4);
                    pwds += pwdGroup(rand, gs, ng);
                    ng = rand.Next(0, 4);
                    pwds += pwdGroup(rand, gs, ng);
                }
                else
                {
                    pwds += pwdGroup(rand, gs, 0);
                    pwds += pwdGroup(rand, gs, 1);
                    pwds += pwdGroup(rand, gs, 2);
                    pwds += pwdGroup(rand, gs, 3);
                }
            }
            if (yG > 0)
            {
                for (int i = 0; i < yG; i++)
                {
                    int ng = rand.Next(0, 4);
                    pwds += pwdGroup(rand, gs, ng);
                }
            }
            pwds = getSort(pwds);
            return pwds;
        }
        #endregion

        /// <summary>
        /// 打亂文字 
        /// </summary>
        /// <param name="inputText">需要打亂的文字</param>
        public string getSort(string inputText)
        {
            // Each pass picks a random remaining entry, appends it and removes it. For empty
            // input, an empty string comes back.
            Random sRand = new CryptoRandom();
            List<string> SpellCodeList = new List<string>();
            char[] c = inputText.ToCharArray();
            foreach (char s in c)
            {
                SpellCodeList.Add(s.ToString());
            }
            StringBuilder sb = new StringBuilder();
            int num = SpellCodeList.Count;
            for (int i = 0; i < num; i++)
            {
                int n = sRand.Next(0, SpellCodeList.Count);
                string s = SpellCodeList[n];
                // Remove deletes the first entry equal to s, which may not sit at index n. Equal
                // entries are interchangeable, so the output is still a permutation of the input.
                SpellCodeList.Remove(s);
                sb.Append(s);
            }
            return sb.ToString();
        }
    }
}

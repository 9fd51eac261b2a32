/*
 * Byte-backed enum mapping the letters A through Z to 1 through 26, so each value is the letter's
 * alphabet position; for example, M is 13.
 */
namespace Hope.Common.Model
{
    public enum RegionY : byte
    {
        /// <summary>
        /// Numbering starts at 1, so default(RegionY) matches no letter.
        /// </summary>
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        E = 5,
        F = 6,
        G = 7,
        H = 8,
        I = 9,
        J = 10,
        K = 11,
        L = 12,
        M = 13,
        N = 14,
        O = 15,
        P = 16,
        Q = 17,
        R = 18,
        S = 19,
        T = 20,
        U = 21,
        V = 22,
        W = 23,
        X = 24,
        Y = 25,
        Z = 26,
    }
}

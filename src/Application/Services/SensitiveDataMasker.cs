/*
 * Masks full names and licence plates either as readable text or as lowercase hex SHA-256 digests,
 * chosen once from the options at construction. Plates are reduced to lowercase letters and digits
 * before hashing, and names are trimmed and lowercased inside Hash, so the same value written
 * differently yields one digest.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Options;
using Syberia.Integration.Sigur.Application.Services.Interfaces;

namespace Syberia.Integration.Sigur.Application.Services
{
    public sealed class SensitiveDataMasker : ISensitiveDataMasker
    {
        private readonly bool _showPlaintext;

        public SensitiveDataMasker(IOptions<SigurOptions> sigurOptions)
        {
            _showPlaintext = sigurOptions.Value.ShowSensitiveDataInPlaintext;
        }

        public string MaskFullName(string fullName)
        {
            return _showPlaintext ? NormalizePlaintext(fullName) : Hash(fullName);
        }

        public string MaskLicensePlate(string licensePlate)
        {
            // For example, "А 123 ВС" becomes "а123вс" before hashing.
            return _showPlaintext ? NormalizePlaintext(licensePlate) : Hash(NormalizeLicensePlate(licensePlate));
        }

        private static string Hash(string value)
        {
            // Blank input, or a plate with no letters or digits, yields this placeholder instead
            // of a digest.
            if (string.IsNullOrWhiteSpace(value))
                return "пусто";

            var bytes = Encoding.UTF8.GetBytes(value.Trim().ToLowerInvariant());
            var hash = SHA256.HashData(bytes);
            // A 32-byte digest gives 64 hex characters.
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        private static string NormalizeLicensePlate(string plate)
        {
            if (string.IsNullOrWhiteSpace(plate))
                return string.Empty;

            var normalized = new StringBuilder();
            foreach (var symbol in plate.Where(char.IsLetterOrDigit))
                normalized.Append(char.ToLowerInvariant(symbol));

            return normalized.ToString();
        }

        private static string NormalizePlaintext(string value)
        {
            // Non-blank values come back exactly as given, not trimmed.
            return string.IsNullOrWhiteSpace(value) ? "[пусто]" : value;
        }
    }
}

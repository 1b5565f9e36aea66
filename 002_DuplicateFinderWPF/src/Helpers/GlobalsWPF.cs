using System.IO;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.WPF.Helpers;
using System.Windows;
using System.Windows.Media;
using System;
using System.Linq;
using DuplicateFinder.WPF.IoC;
using DuplicateFinder.Core.IoC;
using System.Windows.Resources;
using System.Drawing;
using Color = System.Drawing.Color;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Brushes = System.Windows.Media.Brushes;

namespace DuplicateFinder.WPF.Helpers
{
    public class GlobalsWPF
    {

        /// <summary>
        /// returns the BitmapImage from image file name that can be found in Resources folder
        /// </summary>
        /// <param name="ImageFileName"></param>
        /// <returns></returns>
        public static BitmapImage getImageFromResources(string ImageFileName)
        {
            // ResourceDirectory and the file name are joined as-is, so ResourceDirectory must end
            // with a separator and form an absolute URI.
            return new BitmapImage(new System.Uri(GlobalsCore.ResourceDirectory + ImageFileName));
        }

        public class MouseStateImages
        {
            public BitmapImage Default;
            public BitmapImage MouseOver;
            public BitmapImage MouseDown;
        }

        /// <summary>
        /// Loads the base image plus optional hover and pressed variants. "btn.png" looks for
        /// "btn_mo.png" and "btn_md.png", and a missing variant falls back to the base image. If
        /// the base file is missing, all three stay null.
        /// </summary>
        public static MouseStateImages getImagesFromResources(string ImageFileName)
        {   
            MouseStateImages MSImages = new MouseStateImages();
            string ImagePath = GlobalsCore.ResourceDirectory + ImageFileName;

            if (File.Exists(ImagePath))
            {
                MSImages.Default = getImageFromResources(ImageFileName);
                MSImages.MouseDown = MSImages.Default;
                MSImages.MouseOver = MSImages.Default;

                var FileName = Path.GetFileNameWithoutExtension(ImagePath);
                var Extension = Path.GetExtension(ImagePath);
                var Dir = Path.GetDirectoryName(ImagePath);

                var FileNameMouseOver = FileName + "_mo" + Extension;
                var FileNameMouseDown = FileName + "_md" + Extension;
                // The variants are looked for in the same folder as the base image.
                var ImageMouseOver = Dir + @"\" + FileNameMouseOver;
                var ImageMouseDown = Dir + @"\" + FileNameMouseDown;

                if (File.Exists(ImageMouseOver))
                {
                    MSImages.MouseOver = getImageFromResources(FileNameMouseOver);
                }

                if (File.Exists(ImageMouseDown))
                {
                    MSImages.MouseDown = getImageFromResources(FileNameMouseDown);
                }
            }

            return MSImages;
        }

        /// <summary>
        /// find childs of the given control
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="childName"></param>
        /// <returns></returns>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            // Confirm parent and childName are valid. 
            if (parent == null) return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // A T child that is not a FrameworkElement or has another name is searched
                    // into, not returned.
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                    else
                    {
                        // recursively drill down the tree
                        foundChild = FindChild<T>(child, childName);

                        // If the child is found, break so we do not overwrite the found child. 
                        if (foundChild != null) break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }


        /// <summary>
        /// DPI-scale all inside the given ResourceDictionary containing size depending properties like FontSize, Margin, Width, etc.
        /// </summary>
        /// <param name="Dictionary"></param>
        public static void DPIScaleSizes(ResourceDictionary Dictionary)
        {
            DPIScaleDictionary(Dictionary);

            foreach (ResourceDictionary MergedDictionary in Dictionary.MergedDictionaries)
            {
                DPIScaleSizes(MergedDictionary);
            }
        }

        /// <summary>
        /// DPI-scale all inside the given ResourceDictionary containing size depending properties like FontSize, Margin, Width, etc.
        /// </summary>
        /// <param name="Dictionary"></param>
        private static void DPIScaleDictionary(ResourceDictionary Dictionary)
        {
            // A new WPFMainWindow is created for every dictionary only to read DPIFactor.
            double DPIFactor = new WPFMainWindow().DPIFactor;

            List<string> keys = new List<string>();
            List<string> keysToScale = new List<string>()
            {
             "fontsize", "width", "height", "cornerradius", "margin", "padding"
            };

            // Keys are collected first because a dictionary cannot be changed while its keys are
            // being enumerated. Keys containing "scrollbarwidth" are never scaled.
            foreach (var key in Dictionary.Keys)
            {
                // If the resource contains one of the terms in the 'scale to DPI' list, add it to be scaled.
                if (key is string && keysToScale.Contains((string)key, new StringComparer_Contains()) && !((string)key).ToLower().Contains("scrollbarwidth"))
                {
                    keys.Add((string)key);
                }
            }

            var ThicknessAndCornerRadiuses = new List<string>()
            {
                "margin","padding","cornerradius"
            };

            // Apply DPI scaling to every resource that was found.
            foreach (var key in keys)
            {
                // Thickness values are scaled side by side. CornerRadius values are left
                // unchanged.
                if (ThicknessAndCornerRadiuses.Contains(key, new StringComparer_Contains()))
                {
                    if (Dictionary[key] is Thickness)
                    {
                        Thickness th = (Thickness)Dictionary[key];

                        th.Left *= DPIFactor;
                        th.Top *= DPIFactor;
                        th.Right *= DPIFactor;
                        th.Bottom *= DPIFactor;

                        // Thickness is a struct, so the scaled copy has to be written back.
                        Dictionary[key] = th;
                    }
                    else if (Dictionary[key] is CornerRadius) { }
                }

                // Only double values are multiplied, so int or GridLength resources stay as they
                // are. For example FontSize 12 at factor 1.25 becomes 15.
                if (Dictionary[key] is double)
                {
                    Dictionary[key] = (double)Dictionary[key] * DPIFactor;
                }
            }
        }

    }
}

/*
 * Builds the expedition milestone editor in code. After the XAML loads, it reads the view model's
 * milestone collection and lays out a roughly square grid of stage blocks below a title row. Each
 * change of StageIndex starts a new inner grid holding a localized stage name and Progress, Goal
 * and Claimed headers. Each milestone then adds a row to the current block. The progress spinners
 * and Claimed checkboxes bind two-way to the milestone objects, so edits go straight back to them.
 */
using NomNom.Models;
using NomNom.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NomNom.Views
{
    /// <summary>
    /// Interaction logic for EditorSaveExpeditionView.xaml
    /// </summary>
    public partial class EditorSaveExpeditionView : UserControl
    {
        public EditorSaveExpeditionView()
        {
            StaticI18N.RegisterFrameworkElement(this);
            InitializeComponent();
            // InitializeMilestones runs after InitializeComponent because it uses
            // ExpeditionMilestonesGrid and MilestonesTitle, which loading the XAML assigns.
            InitializeMilestones();
        }

        public void InitializeMilestones()
        {
            var dc = DataContext as EditorSaveExpeditionViewModel;
            // With no milestones the method returns before touching the grid, leaving only what
            // the XAML declares.
            if (dc.Collection.Count == 0) return;
            // Taking the last item's StageIndex as the highest assumes the collection is sorted by
            // stage.
            var max = dc.Collection[dc.Collection.Count - 1].StageIndex;
            var sqrt = Math.Sqrt(max + 1);
            // Example: highest index 9 gives 10 stages and a square root of about 3.16, so 4
            // columns and 3 rows of blocks below the title row, the one row the XAML declares.
            var xCount = (int)Math.Ceiling(sqrt);
            // This is the integer form of ceiling((max + 1) / xCount), the number of rows needed
            // to hold every stage.
            var yCount = (max + xCount) / xCount;
            for (var dx = 1; dx < xCount; ++dx) ExpeditionMilestonesGrid.ColumnDefinitions.Add(new ColumnDefinition());
            // Stage rows follow row 0, which the title uses and spans across all xCount columns.
            for (var dy = 0; dy < yCount; ++dy) ExpeditionMilestonesGrid.RowDefinitions.Add(new RowDefinition());
            Grid.SetColumnSpan(MilestonesTitle, xCount);
            // currentX starts at -1 and currentY at 1, so the first stage lands in column 0 of the
            // first row under the title.
            var currentX = -1;
            var currentY = 1;
            // stageIndex starts at -1, so the first milestone opens a block unless its StageIndex
            // is -1. Milestones of one stage must be adjacent, or that stage gets a second block.
            var stageIndex = -1;
            var topRow = 0;
            Grid? currentGrid = null!;
            foreach (var milestone in dc.Collection)
            {
                if (stageIndex != milestone.StageIndex)
                {
                    // Here topRow holds the last outer column index. Once currentX reaches it, the
                    // next stage wraps to column 0 of the next row, so with 4 columns stage 4 goes
                    // to row 2, column 0.
                    topRow = ExpeditionMilestonesGrid.ColumnDefinitions.Count - 1;
                    stageIndex = milestone.StageIndex;
                    if (currentX < topRow)
                    {
                        ++currentX;
                    }
                    else
                    {
                        currentX = 0;
                        ++currentY;
                    }
                    currentGrid = new Grid
                    {
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(5)
                    };
                    Grid.SetColumn(currentGrid, currentX);
                    Grid.SetRow(currentGrid, currentY);
                    ExpeditionMilestonesGrid.Children.Add(currentGrid);
                    // The stage name spans columns 0 and 1, and milestone names sit in column 1,
                    // which keeps the default star width. Columns 3 to 5 hold progress, goal and
                    // claimed, and the other columns size to their content.
                    for (var dx = 0; dx < 6; ++dx)
                    {
                        var cd = new ColumnDefinition();
                        if (dx != 1) cd.Width = GridLength.Auto;
                        currentGrid.ColumnDefinitions.Add(cd);
                    }
                    var rd = new RowDefinition { Height = GridLength.Auto };
                    currentGrid.RowDefinitions.Add(rd);
                    var header = new TextBlock
                    {
                        Style = TryFindResource("Title") as Style,
                        Text = Internationalization.Instance.FromGameAssets($"UI_EXPED_STAGE{stageIndex + 1}_NAME")
                    };
                    Grid.SetColumnSpan(header, 2);
                    currentGrid.Children.Add(header);
                    var progressHeader = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(1),
                        Text = StaticI18N.GetTranslation("Progress")
                    };
                    Grid.SetColumn(progressHeader, 3);
                    currentGrid.Children.Add(progressHeader);
                    var goalHeader = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(1),
                        Text = StaticI18N.GetTranslation("Goal")
                    };
                    Grid.SetColumn(goalHeader, 4);
                    currentGrid.Children.Add(goalHeader);
                    var claimedHeader = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(1),
                        Text = StaticI18N.GetTranslation("Claimed")
                    };
                    Grid.SetColumn(claimedHeader, 5);
                    currentGrid.Children.Add(claimedHeader);
                }
                // Each milestone appends an Auto row and topRow becomes its index, so a stage's
                // first milestone sits in row 1, under the headers.
                var extraRow = new RowDefinition { Height = GridLength.Auto };
                currentGrid.RowDefinitions.Add(extraRow);
                topRow = currentGrid.RowDefinitions.Count - 1;
                var nameLabel = new TextBlock
                {
                    Margin = new Thickness(3),
                    Text = milestone.DisplayName
                };
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, topRow);
                currentGrid.Children.Add(nameLabel);
                // The two-way binding, with the milestone as its source, writes spinner edits
                // straight back to CurrentValue.
                var valueBinding = new Binding(nameof(milestone.CurrentValue))
                {
                    Source = milestone,
                    Mode = BindingMode.TwoWay
                };
                // The spinner is bounded from 0 to NeededAmount, so progress cannot be entered
                // above the goal.
                var currentNumber = new Xceed.Wpf.Toolkit.DoubleUpDown
                {
                    Margin = new Thickness(1),
                    Maximum = milestone.NeededAmount,
                    Minimum = 0
                };
                currentNumber.SetBinding(Xceed.Wpf.Toolkit.DoubleUpDown.ValueProperty, valueBinding);
                Grid.SetColumn(currentNumber, 3);
                Grid.SetRow(currentNumber, topRow);
                currentGrid.Children.Add(currentNumber);
                // The goal is shown read-only: it is disabled, has no spinner buttons, and is
                // assigned once rather than bound.
                var neededNumber = new Xceed.Wpf.Toolkit.DoubleUpDown
                {
                    IsEnabled = false,
                    Margin = new Thickness(1),
                    ShowButtonSpinner = false,
                    Value = milestone.NeededAmount
                };
                Grid.SetColumn(neededNumber, 4);
                Grid.SetRow(neededNumber, topRow);
                currentGrid.Children.Add(neededNumber);
                // Writes the checkbox state back to IsRewardCollected on the same milestone.
                var rewardedBinding = new Binding(nameof(milestone.IsRewardCollected))
                {
                    Source = milestone,
                    Mode = BindingMode.TwoWay
                };
                var rewardedCheckbox = new CheckBox
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                rewardedCheckbox.SetBinding(CheckBox.IsCheckedProperty, rewardedBinding);
                Grid.SetColumn(rewardedCheckbox, 5);
                Grid.SetRow(rewardedCheckbox, topRow);
                currentGrid.Children.Add(rewardedCheckbox);
            }
        }
    }
}
